/*
 * Four IComparer<HeroSave> classes and one IComparer<Hero> class each order a hero list for one
 * screen; a negative result puts a before b when the list is sorted. The HeroSave comparers split
 * heroes by whether GameManager.savedata.IsOnBattle returns zero or non-zero, and read quality and
 * id from GameManager.localdata.GetHeroInfo. The two team comparers first move heroes for which
 * IsOnCountryMission is true to the end. The mission comparer also ranks by a camp country fixed
 * at construction and by computed fight power. The HP comparer looks only at each hero's HP
 * percentage.
 */
using System.Collections;
using System.Collections.Generic;

//后台排序比较器,“出征界面”
public class HeroComparerTrain : IComparer<HeroSave>
{
    /// <summary>
    /// Resulting order: heroes with a non-zero IsOnBattle value come first, ascending by that
    /// value. Next come zero-value heroes below level 100, by quality descending, then level
    /// descending, then HeroInfo id ascending. Zero-value level-100 heroes come last, by id
    /// ascending.
    /// </summary>
    public int Compare(HeroSave a, HeroSave b)
    {
        int delta = GameManager.savedata.IsOnBattle(a.id);
        int delta2 = GameManager.savedata.IsOnBattle(b.id);

        HeroInfo c = GameManager.localdata.GetHeroInfo(a.id);
        HeroInfo c2 = GameManager.localdata.GetHeroInfo(b.id);

        // a is idle and b is not, so a goes after b; the mirror case (a non-zero, b zero) reaches
        // the final else and returns -1.
        if(delta == 0 && delta2 != 0)
        {
            return 1;
        }
        else if((delta == 0 && delta2 == 0) || (delta != 0 && delta2 != 0))
        {
            // Both have non-zero values, so the smaller value comes first, e.g. 1 before 3.
            if(delta != 0)
            {
                if(delta > delta2)
                    return 1;
                if(delta == delta2)
                    return 0;
                return -1;
            }
            else
            {
                //满级
                if(a.lv == 100 && b.lv != 100)
                {
                    return 1;
                }
                else if(a.lv != 100 && b.lv == 100)
                {
                    return -1;
                }
                else if(a.lv == 100 && b.lv == 100)
                {
                    if(c.id > c2.id)
                        return 1;
                    if(c.id == c2.id)
                        return 0;
                    return -1;
                }

                // A higher quality comes first: for a quality 5 and b quality 3 this line is
                // false, a equal check fails, and -1 puts a first.
                if(c.quality < c2.quality)
                    return 1;
                else if(c.quality == c2.quality)
                {
                    if(a.lv < b.lv)
                        return 1;
                    else if(a.lv == b.lv)
                    {
                        if(c.id > c2.id)
                            return 1;
                        if(c.id == c2.id)
                            return 0;
                        return -1;
                    }
                    return -1;
                }
                return -1;
            }
        }
        else
            return -1;
    }
}

//后台排序比较器,“自定义阵容界面”
public class HeroComparerTeam : IComparer<HeroSave>
{
    public int Compare(HeroSave a, HeroSave b)
    {
        // The same reference compares equal without the savedata lookups.
        if(a == b)
            return 0;

        int delta = GameManager.savedata.IsOnBattle(a.id);
        int delta2 = GameManager.savedata.IsOnBattle(b.id);

        HeroInfo c = GameManager.localdata.GetHeroInfo(a.id);
        HeroInfo c2 = GameManager.localdata.GetHeroInfo(b.id);

        bool coba = GameManager.savedata.IsOnCountryMission(a.id);
        bool cobb = GameManager.savedata.IsOnCountryMission(b.id);

        // Country-mission heroes go to the end; two such heroes reach the final return 0 and stay
        // unordered among themselves.
        if(coba && !cobb)
        {
            return 1;
        }
        else if(!coba && cobb)
        {
            return -1;
        }
        else if(!coba && !cobb)
        {
            // Here a hero with a non-zero IsOnBattle value goes after an idle one, so idle heroes
            // lead the list.
            if(delta != 0 && delta2 == 0)
            {
                return 1;
            }
            else if((delta == 0 && delta2 == 0) || (delta != 0 && delta2 != 0))
            {
                if(delta != 0)
                {
                    if(delta > delta2)
                        return 1;
                    if(delta == delta2)
                        return 0;
                    return -1;
                }
                else
                {
                    // Idle pairs order by quality descending, then by HeroSave id (a.id, not
                    // HeroInfo id) ascending.
                    if(c.quality < c2.quality)
                        return 1;
                    else if(c.quality == c2.quality)
                    {
                        if(a.id > b.id)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    return -1;
                }
            }
            else
                return -1;
        }
        return 0;
    }
}

//后台排序比较器,“自定义阵容可派出自定义开始事件”已经拥有英雄列表相对自定义阵容英雄列表的排序
public class HeroComparerTeamAlreadyHave : IComparer<HeroSave>
{
    /// <summary>
    /// Same rules as HeroComparerTeam except that heroes with a non-zero IsOnBattle value come
    /// before idle ones. Resulting order: battle heroes ascending by value, then idle heroes by
    /// quality and id, then country-mission heroes.
    /// </summary>
    public int Compare(HeroSave a, HeroSave b)
    {
        if(a == b)
            return 0;
        
        int delta = GameManager.savedata.IsOnBattle(a.id);
        int delta2 = GameManager.savedata.IsOnBattle(b.id);
        
        HeroInfo c = GameManager.localdata.GetHeroInfo(a.id);
        HeroInfo c2 = GameManager.localdata.GetHeroInfo(b.id);
        
        bool coba = GameManager.savedata.IsOnCountryMission(a.id);
        bool cobb = GameManager.savedata.IsOnCountryMission(b.id);
        
        if(coba && !cobb)
        {
            return 1;
        }
        else if(!coba && cobb)
        {
            return -1;
        }
        else if(!coba && !cobb)
        {
            // The sign here is the reverse of HeroComparerTeam's check, which is what moves battle
            // heroes to the front.
            if(delta == 0 && delta2 != 0)
            {
                return 1;
            }
            else if((delta == 0 && delta2 == 0) || (delta != 0 && delta2 != 0))
            {
                if(delta != 0)
                {
                    if(delta > delta2)
                        return 1;
                    if(delta == delta2)
                        return 0;
                    return -1;
                }
                else
                {
                    if(c.quality < c2.quality)
                        return 1;
                    else if(c.quality == c2.quality)
                    {
                        if(a.id > b.id)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    return -1;
                }
            }
            else
                return -1;
        }
        return 0;
    }
}

//后台排序比较器,“出征阵容选择界面和自定义阵容界面”已经拥有英雄列表相对可拥有英雄列表的排序
public class HeroComparerMissionSend : IComparer<HeroSave>
{
    /// <summary>
    /// The country whose heroes are preferred; set once by the constructor and read on every
    /// comparison.
    /// </summary>
    private Country campCountry;

    public HeroComparerMissionSend(Country _campCountry)
    {
        campCountry = _campCountry;
    }

    public int Compare(HeroSave a, HeroSave b)
    {
        if(a == b)
            return 0;

        int delta = GameManager.savedata.IsOnBattle(a.id);
        int delta2 = GameManager.savedata.IsOnBattle(b.id);

        HeroInfo c = GameManager.localdata.GetHeroInfo(a.id);
        HeroInfo c2 = GameManager.localdata.GetHeroInfo(b.id);

        // Fight power is computed for both heroes on every Compare call, so a sort repeats this
        // work many times per hero.
        AttributeInfo attA = GameManager.GetInstance().GetHeroAttribute(a);
        AttributeInfo attB = GameManager.GetInstance().GetHeroAttribute(b);

        int fighteA = attA.fightpower;
        int fighteB = attB.fightpower;

        // A hero with a non-zero IsOnBattle value goes after an idle one.
        if(delta != 0 && delta2 == 0)
        {
            return 1;
        }
        else if(delta == delta2 || (delta != 0 && delta2 != 0))
        {
            // Heroes of campCountry come first. Within a group, higher fight power comes first:
            // with 900 and 1200, the 1200 hero is placed first. Equal power falls back to id
            // ascending, returning 0 only for equal ids.
            if(c.country != campCountry && c2.country == campCountry)
            {
                return 1;
            }
            else if(c.country == campCountry && c2.country != campCountry)
            {
                return -1;
            }
            else
            {
                if(fighteA < fighteB)
                    return 1;
                else if(fighteA == fighteB)
                {
                    if(a.id > b.id)
                    {
                        return 1;
                    }
                    else if(a.id < b.id)
                    {
                        return -1;
                    }
                    return 0;
                }
                return -1;
            }
        }
        else
            return -1;
    }
}

//后台排序比较器,“回复界面按钮”
/// <summary>
/// 对于 血量等比排序
/// 满血 》 空血 》 其余排序
/// </summary>
public class HeroComparerRecoverHp : IComparer<Hero>
{
    /// <summary>
    /// Tracing the branches gives this order: heroes with HP between 0 and 100 percent first, by
    /// ascending percentage, then heroes at 0 or below, then heroes at 100. For example, 30, 0, 100
    /// and 70 sort to 30, 70, 0, 100.
    /// </summary>
    public int Compare(Hero a, Hero b)
    {
        if (a == b)
            return 0;
        //满血 》 空血 》 其余排序
        if (a.attribute.GetHpPercent() > b.attribute.GetHpPercent())
        {
            // a has more HP and b is empty. A partial a goes before the empty b (-1); a full a
            // goes after it (1).
            if (b.attribute.GetHpPercent()<=0)
            {
                if (a.attribute.GetHpPercent()<100)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
                
            }
            else
            {
                return 1;
            }
        }
        else if (a.attribute.GetHpPercent() < b.attribute.GetHpPercent())
        {
            // Mirror of the branch above: an empty a goes after a partial b but before a full b.
            if (a.attribute.GetHpPercent() <= 0)
            {
                if (b.attribute.GetHpPercent() > 0 && b.attribute.GetHpPercent() < 100)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }

            }
            else
            {
                return -1;
            }
        }
        return 0;
    }
}
