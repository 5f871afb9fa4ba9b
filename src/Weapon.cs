using System.Runtime.CompilerServices;
using UnityEngine;

public enum WeaponType { ARROW, MAGIC }

/// <summary>
/// The projectile kind on a weapon prefab (sgry/weapon/NAME: arrow, magic). Weapon is put on that
/// placeholder prefab when it is built; the game's module initializer registers the builder.
/// </summary>
public class Weapon : MonoBehaviour {

    public WeaponType type;

    [ModuleInitializer]
    internal static void AddToPrefabs() {
        Resources.placeholderBuilder += (go, path) => {
            if (path.StartsWith("sgry/weapon/"))
                go.AddComponent<Weapon>().type = path.EndsWith("magic") ? WeaponType.MAGIC : WeaponType.ARROW;
        };
    }
}
