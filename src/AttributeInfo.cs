/// <summary>
/// A hero's stats as the game computes them from level, star and equipment, and the fight power
/// they add up to.
/// </summary>
public class AttributeInfo
{
    public int id;
    public int lv;
    public int star;
    public int maxhp;
    public int att;
    public int def;
    public int def2;
    public int fightpower;
}
