/// <summary>
/// Pieces held of one hero; isNew lights the bag's red point until the tab is seen.
/// </summary>
public class HeroPieceSave
{
    public int id;
    public int count;
    public bool isNew;

    public HeroInfo GetInfo()
    {
        return GameManager.localdata.GetHeroInfo(id);
    }
}
