/// <summary>
/// Pieces held of one special weapon; isNew lights the bag's red point until the tab is seen.
/// </summary>
public class EquipPieceSave
{
    public int id;
    public int count;
    public bool isNew;

    public EquipInfo GetInfo()
    {
        return GameManager.localdata.GetEquipInfo(id);
    }
}
