namespace GamePlayer
{
    public static class AdmanScene
    {
        public static void Build()
        {
        }
    }
}
