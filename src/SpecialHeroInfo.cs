using System.Collections.Generic;

/// <summary>
/// A special hero; stepping up from step s takes materialNum[s - 1] of materialID[s - 1].
/// </summary>
public class SpecialHeroInfo {
    public string name;
    public List<int> materialID = new List<int>();
    public List<int> materialNum = new List<int>();

    public int GetMaterialID(int step) {
        return materialID[step - 1];
    }

    public int GetMaterialNum(int step) {
        return materialNum[step - 1];
    }
}
