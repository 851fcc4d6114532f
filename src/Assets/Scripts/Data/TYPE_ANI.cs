// CWolf._animationName index (RUN plays "walk": the ice/meat slow-downs change the moving clip).
public enum TYPE_ANI
{
    /// <summary>
    /// Each value is a fixed array index, so renumbering changes which clip plays.
    /// </summary>
    IDLE = 0,
    RUN = 1,
    ROLL = 5,
    S_HIT = 9
}
