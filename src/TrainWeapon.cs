using FairyGUI;
using UnityEngine;

/// <summary>
/// A projectile of the training drill: flies its holder (gobj) to targetpos in half a second, an
/// arrow in an arc, magic straight, and is then gone.
/// </summary>
public class TrainWeapon : MonoBehaviour {

    public WeaponType type;
    public GObject gobj;
    public Vector3 targetpos;
    Vector3 start;
    float t;

    void Start() {
        start = gobj.position;
    }

    void Update() {
        if (gobj.isDisposed) {
            Destroy(gameObject);
            return;
        }
        t = Mathf.Min(t + Time.deltaTime / 0.5f, 1);
        Vector3 p = start + (targetpos - start) * t;
        if (type == WeaponType.ARROW) p.y -= 160 * t * (1 - t);
        gobj.position = p;
        if (t >= 1) {
            gobj.Dispose();
            Destroy(gameObject);
        }
    }
}
