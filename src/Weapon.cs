using UnityEngine;

public enum WeaponType { ARROW, MAGIC }

/// <summary>The projectile kind on a weapon prefab (sgry/weapon/NAME: arrow, magic).</summary>
public class Weapon : MonoBehaviour {

    public WeaponType type;
}
