using System.Collections.Generic;

/// <summary>
/// A chest: each opening gives count[0] to count[1] of its kind, a hero or piece of its quality
/// and country, or equipment from equip.
/// </summary>
public class ChestInfo {
    public int id;
    public string name;
    public string icon;
    public ChestType chestType;
    public Quality quality;
    public Country country;
    public List<int> count = new List<int>();
    public List<int> equip = new List<int>();
}
