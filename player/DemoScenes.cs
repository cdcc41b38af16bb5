namespace GamePlayer
{
    public static class DemoScenes
    {
        public static void BuildTestAds()
        {
        }

        public static void BuildGecko()
        {
        }
    }
}
