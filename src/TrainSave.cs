/// <summary>
/// An unlocked training slot (id 1..3): the hero training there (0 when empty), the level it trains
/// to and when the training began.
/// </summary>
public class TrainSave
{
    public int id;
    public int heroid;
    public int targetlv;
    public string traintime = "0";
}
