/// <summary>
/// An owned special weapon; host is the id of the hero wearing it, 0 when none.
/// </summary>
public class EquipSave
{
    public int id;
    public int lv = 1;
    public int star = 1;
    public int host;

    public EquipSave()
    {
    }

    public EquipSave(EquipSave other)
    {
        id = other.id;
        lv = other.lv;
        star = other.star;
        host = other.host;
    }

    public EquipInfo GetInfo()
    {
        return GameManager.localdata.GetEquipInfo(id);
    }
}
