// CWolf._animationName index for Wolf03 and Wolf06 to Wolf11.
public enum ANIMATION_NAME
{
    /// <summary>
    /// Paired names share an index, so IDLE and MOVE both select slot 0.
    /// </summary>
    IDLE = 0,
    MOVE = 0,
    WALK = 1,
    RUN = 1,
    ATK = 2,
    ATTACK = 2,
    THROW = 5,
    DOWN_AIR = 5,
    THROW_START = 6,
    BOSS_ATTACK_START = 6,
    THROW_LOOP = 7,
    BOSS_ATTACK_LOOP = 7,
    THROW_END = 8,
    BOSS_ATTACK_END = 8
}
