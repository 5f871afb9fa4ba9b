using System.Collections.Generic;

/// <summary>
/// One lucky draw (id = box 1..3): the draw info used and the six cards, -1 unopened, 0 bad,
/// 1..3 the reward won.
/// </summary>
public class LuckDrawSave
{
    public int id;
    public int infoid;
    public List<int> stat = new List<int>();

    public LuckDrawInfo GetInfo()
    {
        return GameManager.localdata.GetLuckDrawInfo(infoid);
    }
}
