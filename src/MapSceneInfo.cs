using System.Collections.Generic;

/// <summary>
/// A chapter of levels; rewardlist holds the rewards of its star boxes, one list per box.
/// Daily levels cost usePower stamina.
/// </summary>
public class MapSceneInfo {
    public int id;
    public string name;
    public int usePower;
    public List<List<Reward>> rewardlist = new List<List<Reward>>();
}
