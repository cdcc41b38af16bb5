namespace GamePlayer
{
    public static class GameScene
    {
        public static void Build()
        {
        }
    }
}
