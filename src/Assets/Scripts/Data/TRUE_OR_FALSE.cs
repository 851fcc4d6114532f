// Option toggles as stored in EncryptedPlayerPrefs.
public enum TRUE_OR_FALSE
{
    /// <summary>
    /// The stored value is the int: FALSE0 is 0 and TRUE1 is 1.
    /// </summary>
    FALSE0,
    TRUE1
}
