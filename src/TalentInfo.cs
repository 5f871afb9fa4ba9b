/// <summary>
/// A hero talent; des holds {0} where the value goes.
/// </summary>
public class TalentInfo {
    public int id;
    public string name;
    public string icon;
    public string des;
    public int value;

    public string GetDes() {
        return string.Format(des, value);
    }
}
