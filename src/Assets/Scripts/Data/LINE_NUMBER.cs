// Lane index (5 lanes).
public enum LINE_NUMBER
{
    /// <summary>
    /// Values run 0 to 4 in declaration order, one per lane.
    /// </summary>
    LINE_0,
    LINE_1,
    LINE_2,
    LINE_3,
    LINE_4
}
