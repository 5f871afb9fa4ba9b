using System.Collections.Generic;
using FairyGUI;

/// <summary>
/// GameManager's members that need parts of the game not compiling yet: the hero lists of the choose
/// screens (Comparers), the start of the guides and the release type (GameConfig), and the start.
/// </summary>
public partial class GameManager {
    public GameType gameType = GameType.Normal;

    // The start: the shared packages, the payment SDK, then the test gate in front of StartPanel.
    void Start()
    {
        UIPackage.AddPackage("ui/Lib");
        UIPackage.AddPackage("ui/start");
        GSDKpay.GetInstance().Init();
        TestLoginPanel.GetInstance().Show(true);
    }

    /// <summary>Owned heroes to choose from for type, of country (All for any), in that list's order.</summary>
    public List<HeroSave> GetMyHeroList(ChooseHeroType type, Country country)
    {
        List<HeroSave> list = savedata.herolist.FindAll(h => country == Country.All || h.GetInfo().country == country);
        switch (type)
        {
            case ChooseHeroType.TEAM: list.Sort(new HeroComparerTeam()); break;
            case ChooseHeroType.TEAMAlreadyHave: list.Sort(new HeroComparerTeamAlreadyHave()); break;
            case ChooseHeroType.TRAIN: list.Sort(new HeroComparerTrain()); break;
            case ChooseHeroType.MissionSend: list.Sort(new HeroComparerMissionSend(country)); break;
        }
        return list;
    }

    /// <summary>
    /// Starts the guide that is due at the main menu; false when none is.
    /// </summary>
    public bool CheckGuide()
    {
        int[] g = savedata.account.guide;
        if (g[0] < 2)
            Guide01.GetInstance().Show(true);
        else if (g[0] == 2)
            Guide02.GetInstance().Show(true);
        else if (g[0] == 3)
            Guide03.GetInstance().Show(true);
        else if (g[1] == 1)
            GuideSpecial.GetInstance().Show(true);
        else if (g[2] == 1 || g[2] == 2)
            GuideTreasure.GetInstance().Show(true);
        else
            return false;
        return true;
    }
}
