// CWolf._animationName index for Wolf04 and Wolf05.
public enum WOLF_ANIMATION
{
    /// <summary>
    /// Values are fixed array indices; IDLE and RUN match TYPE_ANI.
    /// </summary>
    IDLE = 0,
    RUN = 1,
    ATTACK = 2,
    APPEAR = 5,
    BOSS_START = 6,
    BOSS_LOOP = 7,
    BOSS_END = 8
}
