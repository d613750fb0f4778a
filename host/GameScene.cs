// The Game scene as the designer laid it out in the editor, built in code.
public static class GameScene
{
    public static void Build()
    {
    }
}
