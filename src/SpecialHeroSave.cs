/// <summary>
/// An unlocked special hero (id 1..3, team slot 6 + id): level, step and whether it is on the team.
/// </summary>
public class SpecialHeroSave
{
    public int id;
    public int lv = 1;
    public int step = 1;
    public bool on;
}
