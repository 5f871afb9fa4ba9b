/// <summary>
/// One line of a dialogue. Lines sharing an id form one dialogue, spoken in table order at their
/// step; type 0 is a level dialogue, another type a group of random special dialogues. A roleid
/// of 0 lets the dialogue pick the speaker.
/// </summary>
public class DialogInfo {
    public int id;
    public int type;
    public DialogStep step;
    public TeamType teamtype;
    public int roleid;
    public string dialog;
}
