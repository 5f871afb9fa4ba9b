/// <summary>
/// An attribute bonus: type indexes names, addvalue is the amount.
/// </summary>
public class AddtionInfo {
    public static string[] names = { "攻击", "防御", "生命" };
    public int type;
    public int addvalue;

    public string GetEquipDes() {
        return names[type] + "+";
    }
}
