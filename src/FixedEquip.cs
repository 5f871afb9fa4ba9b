using System.Collections.Generic;

/// <summary>
/// One fixed-equipment slot of every hero. Names and icons are per star step (index step - 1);
/// advancing from a step takes materialCount[step - 1] of materialID[step - 1].
/// </summary>
public class FixedEquip {
    public List<string> name = new List<string>();
    public List<string> icon = new List<string>();
    public List<int> materialID = new List<int>();
    public List<int> materialCount = new List<int>();
    public int addtype;
    // Per step: the bonus at level 0 and the bonus each level adds.
    public List<int> addbase = new List<int>();
    public List<int> addlv = new List<int>();

    public AddtionInfo GetAddtion(int lv, int step) {
        AddtionInfo info = new AddtionInfo();
        info.type = addtype;
        info.addvalue = addbase[step - 1] + addlv[step - 1] * lv;
        return info;
    }
}

/// <summary>
/// The cost of raising a fixed equipment to the next tenth level.
/// </summary>
public class FixedEquipUpData {
    public int addLevel;
    public int toMaxCoin;
}
