// CWolf._animationName index for Wolf01 and Wolf02 (SoldierTwo has its own nested ANIMATION).
public enum ANIMATION
{
    IDLE = 0,
    MOVE = 1,
    ATTACK = 2,
    /// <summary>
    /// JUMP and BOSS_START share 5, and the HOWL and BOSS_CALL names share 6 to 8.
    /// </summary>
    JUMP = 5,
    BOSS_START = 5,
    HOWL_START = 6,
    BOSS_CALL = 6,
    HOWL_LOOP = 7,
    BOSS_CALL_LOOP = 7,
    HOWL_END = 8,
    BOSS_CALL_END = 8
}
