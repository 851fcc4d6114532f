/*
 * Maps an int index, or a BOSS_STOP_POS_INDEX converted through ToInt, onto the _gridPoses
 * transforms assigned in the scene, and measures distance or z-order from a given position to
 * them.
 */
using System.Text;
using UnityEngine;

public static class EnumExtention {
    public static int ToInt(this System.Enum value) {
        // Unboxing to int throws InvalidCastException unless the enum's underlying type is int.
        return (int) (object) value;
    }
}

public class GridPosManager : SingletonMonoBehaviour<GridPosManager> {
    public Transform[] _gridPoses;
    private StringBuilder _sb = new StringBuilder();

    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// The squared length skips the square root, so compare it against squared thresholds.
    /// </summary>
    public float CheckLength2SqrMagnitude(Vector3 myPosition, int gridPosIndex) {
        return (_gridPoses[gridPosIndex].position - myPosition).sqrMagnitude;
    }

    public float CheckLength2Distance(Vector3 myPosition, int gridPosIndex) {
        return Vector3.Distance(_gridPoses[gridPosIndex].position, myPosition);
    }

    public Transform GetGridPos(int index) {
        // Only an index past the end returns null; a negative index still throws.
        if (index >= _gridPoses.Length) {
            return null;
        }

        return _gridPoses[index];
    }

    public Transform GetGridPos(BOSS_STOP_POS_INDEX index) {
        return _gridPoses[index.ToInt()];
    }

    public float CheckLength2SqrMagnitude(Vector3 myPosition, BOSS_STOP_POS_INDEX gridPosIndex) {
        return (_gridPoses[gridPosIndex.ToInt()].position - myPosition).sqrMagnitude;
    }

    public bool CheckPosOver(float myZpos, BOSS_STOP_POS_INDEX gridPosIndex) {
        // True when the grid point lies further along z than myZpos.
        return _gridPoses[gridPosIndex.ToInt()].position.z > myZpos;
    }

    public Transform GetWolf6StartPos() {
        // Needs at least 36 entries in _gridPoses.
        return _gridPoses[35];
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }
}
