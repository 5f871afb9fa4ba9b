// The game's enums. Values that the code uses as controller pages, array indices or ints are
// noted beside them.

// Controller page "quality" is the value; heroes are Blue (3) to Orange (5).
public enum Quality { White = 1, Green = 2, Blue = 3, Purple = 4, Orange = 5 }

// A mission's heroQuality is a Quality; NORMAL (0) means any quality.
public static class HeroQuality { public const Quality NORMAL = 0; }

public enum RewardType { Coin, Diamond, Power, Exp, Hero, HeroPiece, Equip, EquipPiece, Material, Chest }

public enum ChestType { Gold, Power, Hero, HeroPiece, Equip, EquipPiece, Material }

// Controller page "soldier" is the value; All (also ALL) means any soldier type.
public enum SoldierType { All = 0, ALL = 0, SWORD = 1, SPEAR = 2, HORSE = 3, BOW = 4, MAGIC = 5 }

// DicPanel's tabs 1-4 are cast to Country; controller page "country" is the value.
public enum Country { All = 0, Shu = 1, Wei = 2, Wu = 3, Qun = 4 }

public enum HeroSex { All = 0, Male = 1, Female = 2 }

public enum BattleType { NORMAL, GUIDE, Daily, PLAYER, AICOUNTRY, AICOUNTRYBACK, AICOUNTRYSPECIAL }

public enum BattleProgress { READY, FIGHTING, WIN, LOSE }

public enum TeamType { SELF, ENEMY }

public enum DamageType { NORMAL, RECOVER }

// Controller page "c1" of the battle state label is the value: a hero's skill is ready, a hero falls.
public enum BattleStateType { SKILLREADY = 0, DEFEATED = 1 }

public enum BackMainType
{
    ROOT, GUIDE, LEVELWIN, LEVELLOSE, DailyWin, DailyLose, AIWIN, AILOSE, AiCountryWin, AiCountryLose,
    AiCountryBackWin, AiCountryBackLose, TRAIN, Equip, EquipNotIn, BagEquip, PubHero, PubEquip, SpecialHero
}

public enum MainHeroType { STAND, RUNHERO, RUNSOLDIER, RUNSPECIAL, DONOTHING }

// Controller page "unlock" is the value; value + 1 indexes MainMenu's unlock buttons
// (hero, train, bag, dic, shop, gift, special hero, mystery, task).
public enum UnlockModelType { Train, Bag, Dic, Shop, Gift, SpecialHero, Mystery, Task }

public enum UnlockBuildingType { Treasure, Arena, Daily, Country, Save }

public enum DirChooseType { HERO, SPECIALHERO, EQUIP }

public enum Dir { Up, Down, Left, Right }

public enum OpenType { Normal, QuickGet }

public enum ShowRewardType { Normal, Pub }

public enum DailyTaskType
{
    ArenaFight, ArenaVictory, CountryVictory, MysteryBuyTimes, SpecialHeroUpLvTimes, TrainTimes,
    CountryMissionSuccessTimes, CountryMissionSendTimes, TreasureTimes, PubTimes, BattleMopUpTimes,
    RankShopBuyTimes, ChallengeDiffOnce, GodEquipUpLvTimes, EquipUpLvTimes
}

// Indices into account.guide.
public enum GuideName { ARENA = 6 }

// RankUI kinds; callers also pass 2 (opponent) and 3 (loss) as plain numbers.
public enum arenaType { NORMAL = 0, AIBE = 1 }

public enum waitUpdateNumEnum { ARENA_PANEL = 1 }

public enum ChooseHeroType { TEAM, TEAMAlreadyHave, TRAIN, MissionSend }

public enum RewardActionType { }

// When in a battle a dialogue's lines are spoken.
public enum DialogStep { START, WIN }
