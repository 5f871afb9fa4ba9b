using System.Collections.Generic;

/// <summary>
/// A special weapon. Its upgrade material is meterialID[lv / 10] (one per band of ten levels, up
/// to 50), the amount meterialNum[lv % 10] (one per level within the band).
/// </summary>
public class EquipInfo {
    public int id;
    public string name;
    public string icon;
    public Quality quality;
    public string des;
    public List<int> meterialID = new List<int>();
    public List<int> meterialNum = new List<int>();
}
