// Stands in for the main menu's scene file.
public static class MenuScene
{
    public static void Build()
    {
    }
}
