/*
 * Base class for in-game objects. It caches the GameObject and Transform in Awake and starts the
 * object inactive, and leaves turning on and off to subclasses through ObjectOn and ObjectOff. The
 * many virtual Init and SetPosition overloads give every kind of object one shared call surface,
 * so callers can hold a CObject and call whichever setup fits the subclass. In the base, those
 * overloads do nothing, except the first SetPosition, which only reparents, and InitWolf, which
 * returns null.
 */
using UnityEngine;


public abstract class CObject : MonoBehaviour
{
    #region Variables

    public GameObject _gameobject { get; private set; }
    public Transform _transform { get; private set; }
    #endregion

    #region Methods

    /// <summary>
    /// Leaves the object inactive until something activates it; overrides should call this base so
    /// _gameobject and _transform are set.
    /// </summary>
    public virtual void Awake()
    {
        _gameobject = gameObject;
        _transform = transform;
        _gameobject.SetActive(false);
    }

    public abstract void ObjectOn();
    public abstract void ObjectOff();

    #endregion

    #region Virtual Methods

    /// <summary>
    /// The base version ignores delay, isparent and the optional vectors and only sets the parent;
    /// overrides decide how the rest are used.
    /// </summary>
    public virtual void SetPosition(Transform _parent, float delay, bool isparent, Vector3? point = null, Vector3? customLocalPos = null, Vector3? customLocalRot = null)
    {
        _transform.parent = _parent;
    }
    public virtual void SetPosition(Vector3 Position, float length = 0) { }
    public virtual void SetPosition(Transform _parent) { }
    public virtual void SetPosition(Transform _parent, float scale) { }
    public virtual void SetPosition(Vector3 position, Transform parent) { }

    public virtual void InitBall(Vector3 position, Vector3 direction, float max, Aim aim, CWeapon main = null) { }
    /// <summary>
    /// Returns null unless overridden, so callers get null from objects that do not override it.
    /// </summary>
    public virtual CWolf InitWolf(WOLF_PROPERTY property, Vector3 position, Vector3 forward, uint linenumber, bool isBoss, bool isThrow = false, float throwSpeed = 0.5f, bool isTutorial = false) { return null; }
    public virtual void InitVihicle(VIHICLE_PROPERTY property, Vector3 position, Vector3 forward, CWolf wolf, Vector3 scale) { }

    public virtual void CharacterUIInit(Transform target, float hp, Color? color = null, float offsetY = 0.12f) { }

    public virtual void InitDeathMesh(Vector3 position, float power, float delay, float scale = 2) { }

    public virtual void InitSoldier(SOLDIER_PROPERTY property, uint linenumber, bool isNewBorn = false) { }

    public virtual void InitFieldItem(Vector3 position, float value, float time, FILED_ITEM_KIND kind, POOL_NAME pool) { }

    public virtual void InitFieldShieldOn(Transform target) { }

    public virtual void InitBossSkill(Transform target, bool isAutoOff = false) { }

    public virtual void InitBossProjectileEffect(Transform target, Color color) { }

    public virtual void InitCoin(Transform parent, bool isWolf, int fakeCoin) { }
    public virtual void InitCoin(Vector3 position, bool isWolf, int coinValue) { }

    public virtual void DamageInit(Vector3 position, float damage, DAMAGE_KIND kind, int depth) { }
    #endregion
}
