/// <summary>
/// A soldier kind; weapon is the projectile prefab under sgry/weapon/, "0" for none.
/// </summary>
public class SoldierInfo {
    public int id;
    public string name;
    public SoldierType type;
    public string weapon;
}
