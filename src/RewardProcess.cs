/// <summary>
/// Pairs a reward with the action type used to process it, plus an unlock id, an up count starting
/// at 1, and hero or equipment saves; the setters store new instances built from the given saves.
/// </summary>
public class RewardProcess
{
    public Reward rewarddata;
    public int UpCount = 1;
    public RewardActionType actiontype;
    public HeroSave herosave;
    public EquipSave equipsave;
    public int unlockid;

    public RewardProcess(Reward _reward, RewardActionType _actiontype)
    {
        rewarddata = _reward;
        actiontype = _actiontype;
    }

    public void SetHeroSave(HeroSave _herosave)
    {
        herosave = new HeroSave(_herosave);
    }

    public void SetEquipSave(EquipSave _equipsave)
    {
        equipsave = new EquipSave(_equipsave);
    }
}
