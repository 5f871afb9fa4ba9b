using System.Collections.Generic;

/// <summary>
/// An owned hero: level, star and the level and star step of each of its four fixed equipment slots.
/// </summary>
public class HeroSave
{
    private const int FixedEquipCount = 4;

    public int id;
    public int lv = 1;
    public int star = 1;
    public List<int> fixedequiplvlist = new List<int>();
    public List<int> fixedequipsteplist = new List<int>();

    public HeroSave()
    {
    }

    public HeroSave(int _id, int _lv, int _star)
    {
        id = _id;
        lv = _lv;
        star = _star;
        for (int i = 0; i < FixedEquipCount; i++)
        {
            fixedequiplvlist.Add(1);
            fixedequipsteplist.Add(1);
        }
    }

    public HeroSave(HeroSave other)
    {
        id = other.id;
        lv = other.lv;
        star = other.star;
        fixedequiplvlist = new List<int>(other.fixedequiplvlist);
        fixedequipsteplist = new List<int>(other.fixedequipsteplist);
    }

    public HeroInfo GetInfo()
    {
        return GameManager.localdata.GetHeroInfo(id);
    }
}
