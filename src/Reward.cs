/// <summary>
/// A reward: a kind (RewardType), the item id for item kinds and the amount.
/// </summary>
public class Reward
{
    public RewardType type;
    public int id;
    public int count;

    /// <summary>
    /// Leaves type at its zero value and id and count at 0 until the fields are set.
    /// </summary>
    public Reward()
    {
    }

    public Reward(RewardType _type, int _id, int _count)
    {
        type = _type;
        id = _id;
        count = _count;
    }

    /// <summary>
    /// Currencies and experience have fixed names, while item kinds look up their entry by id. A
    /// piece adds a suffix to the name of its whole item, and any other type gives an empty string.
    /// </summary>
    public string GetName()
    {
        switch (type)
        {
            case RewardType.Coin: return "铜钱";
            case RewardType.Diamond: return "元宝";
            case RewardType.Power: return "包子";
            case RewardType.Exp: return "经验";
            case RewardType.Hero: return GameManager.localdata.GetHeroInfo(id).name;
            case RewardType.HeroPiece: return GameManager.localdata.GetHeroInfo(id).name + "碎片";
            case RewardType.Equip: return GameManager.localdata.GetEquipInfo(id).name;
            case RewardType.EquipPiece: return GameManager.localdata.GetEquipInfo(id).name + "碎片";
            case RewardType.Material: return GameManager.localdata.GetMaterialById(id).name;
            case RewardType.Chest: return GameManager.localdata.GetChestById(id).name;
        }
        return string.Empty;
    }

    /// <summary>The item's quality; currencies and experience count as white.</summary>
    public Quality GetQuality()
    {
        switch (type)
        {
            // A piece takes the quality of its whole hero or equipment.
            case RewardType.Hero:
            case RewardType.HeroPiece: return GameManager.localdata.GetHeroInfo(id).quality;
            case RewardType.Equip:
            case RewardType.EquipPiece: return GameManager.localdata.GetEquipInfo(id).quality;
            case RewardType.Material: return GameManager.localdata.GetMaterialById(id).quality;
            case RewardType.Chest: return GameManager.localdata.GetChestById(id).quality;
        }
        // Any type without a case above ends up here as White, not only the currencies.
        return Quality.White;
    }
}
