/// <summary>
/// The encyclopedia text of one hero (id is the hero id).
/// </summary>
public class DicInfo {
    public int id;
    public string titletext;
    public string heroType;
    public string attackType;
    public string destext;
}
