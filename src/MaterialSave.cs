/// <summary>
/// Materials held of one kind.
/// </summary>
public class MaterialSave
{
    public int id;
    public int count;

    public MaterialInfo GetInfo()
    {
        return GameManager.localdata.GetMaterialById(id);
    }
}
