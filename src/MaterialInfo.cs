/// <summary>
/// A material for equipment and special heroes.
/// </summary>
public class MaterialInfo {
    public int id;
    public string name;
    public string icon;
    public Quality quality;
}
