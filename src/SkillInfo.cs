/// <summary>
/// A hero skill as the encyclopedia and the battle cut-in show it.
/// </summary>
public class SkillInfo {
    public int id;
    public string name;
    public string icon;
    public string des;
}
