/// <summary>
/// A special event on the fight map: the event info, the city position it stands on, whether it is
/// beaten (bad = 1) and not yet seen (isNew).
/// </summary>
public class CountrySpecialFightSave
{
    public int id;
    public int specialid;
    public int specialcityPositionID;
    public int bad;
    public bool isNew;

    public CountrySpecialFightInfo GetInfo()
    {
        return GameManager.localdata.GetCountrySpecialFightInfo(specialid);
    }
}
