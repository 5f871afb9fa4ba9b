using System.Collections.Generic;

/// <summary>
/// Orders special weapons by the given keys in turn: "qua" higher quality first, "id" lower id first.
/// </summary>
public class EquipComparer : IComparer<EquipSave>
{
    private List<string> keys;

    public EquipComparer(List<string> _keys)
    {
        keys = _keys;
    }

    public int Compare(EquipSave a, EquipSave b)
    {
        for (int i = 0; i < keys.Count; i++)
        {
            int d = 0;
            if (keys[i] == "qua")
                d = (int)b.GetInfo().quality - (int)a.GetInfo().quality;
            else if (keys[i] == "id")
                d = a.id - b.id;
            if (d != 0)
                return d;
        }
        return 0;
    }
}
