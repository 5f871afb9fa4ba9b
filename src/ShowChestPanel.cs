/// <summary>
/// Shows the several rewards of opened chests; the rewards are granted when shown.
/// </summary>
public class ShowChestPanel : ShowPubPanel
{
    static ShowChestPanel _instance;

    public ShowChestPanel()
    {
        compName = "ShowChestPanel";
    }

    public static new ShowChestPanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new ShowChestPanel();
        }
        return _instance;
    }
}
