/// <summary>
/// A country level (id): experience to the next level, mine speeds per hour and capacities, and
/// the 1-based icons of the base and of a rival base at this level.
/// </summary>
public class CountryMineInfo {
    public int id;
    public int upExp;
    public int coinSpeed;
    public int coinMaxMemory;
    public string coinIcon;
    public int powerSpeed;
    public int powerMaxMemory;
    public string powerIcon;
    public int countryIcon;
    public int countryFightIcon;
}
