/// <summary>
/// ObscuredPrefs keys of the unlock messages shown on the map.
/// </summary>
public static class Config
{
    /// <summary>
    /// The id of a character just unlocked by a first win.
    /// </summary>
    public const string CHARACTER_ID_OPENED = "CHARACTER_ID_OPENED";
    /// <summary>
    /// The index of the stage just finished, set when the next stage opens.
    /// </summary>
    public const string STAGE_ID_OPENED = "STAGE_ID_OPENED";
}
