/// <summary>
/// A campaign or daily level: best stars and today's tries.
/// </summary>
public class LevelSave
{
    public int id;
    public int star;
    public int challengeTimes;
}
