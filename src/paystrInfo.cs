/// <summary>
/// A recorded payment order, kept until the order check confirms it.
/// </summary>
public class paystrInfo
{
    public bool hasSendMessage;
    public string orderid;
    public string propid;
}
