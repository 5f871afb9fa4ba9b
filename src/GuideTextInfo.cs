/// <summary>
/// One text of a guide. A guide's texts have ids from its number on (201, 202, ... for guide
/// 200); pos is the side the speaking hero stands on.
/// </summary>
public class GuideTextInfo {
    public int id;
    public int pos;
    public int heroID;
    public string guideText;
}
