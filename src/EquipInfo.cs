using System.Collections.Generic;

/// <summary>
/// A special weapon. Each band of ten levels has its upgrade material: meterialNum[band] of
/// meterialID[band].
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
