/// <summary>
/// A hero before and after a level or star change, for the panels that show the rise.
/// </summary>
public class HeroStageUpInfo {
    public HeroSave newHero;
    public HeroSave oldHero;

    public HeroStageUpInfo(HeroSave newHero, HeroSave oldHero) {
        this.newHero = newHero;
        this.oldHero = oldHero;
    }
}
