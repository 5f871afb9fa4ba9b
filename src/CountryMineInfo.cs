/// <summary>
/// A country level (id): experience to the next level, mine speeds per hour and capacities.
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
    public int countryFightIcon;
}
