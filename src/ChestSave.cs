/// <summary>
/// Unopened chests of one kind.
/// </summary>
public class ChestSave
{
    public int id;
    public int count;

    public ChestInfo GetInfo()
    {
        return GameManager.localdata.GetChestById(id);
    }
}
