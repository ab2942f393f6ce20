/// <summary>
/// Scene names.
/// </summary>
public static class SceneManager
{
    public const string MAIN_MENU = "MainMenu";
    public const string GLOBAL_MAP_SCENE = "GlobalMap";
}
