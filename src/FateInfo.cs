using System.Collections.Generic;

/// <summary>
/// A bond: owning every hero of herolist, or wearing equipment equip (when not 0), raises the
/// attribute addtype by addvalue percent.
/// </summary>
public class FateInfo {
    public int id;
    public string name;
    public string des;
    public List<int> herolist = new List<int>();
    public int equip;
    public int addtype;
    public int addvalue;

    public string GetAddText() {
        return AddtionInfo.names[addtype] + "+" + addvalue + "%";
    }

    /// <summary>
    /// The members the bond needs: the equipment's name, or the heroes' names.
    /// </summary>
    public string GetDesByTest() {
        if (equip != 0) {
            return GameManager.localdata.GetEquipInfo(equip).name;
        }
        List<string> names = new List<string>();
        for (int i = 0; i < herolist.Count; i++) {
            names.Add(GameManager.localdata.GetHeroInfo(herolist[i]).name);
        }
        return string.Join("、", names);
    }
}
