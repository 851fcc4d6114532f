// Only its nested enums are used (CDefineEvent.CoroutineInfo).
public class CoroutineMgr
{
    /// <summary>
    /// Each enum holds only NONE, so no other value can be given.
    /// </summary>
    public enum RUN_KIND { NONE }
    public enum KIND { NONE }
}
