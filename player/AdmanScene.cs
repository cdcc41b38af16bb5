using UnityEngine;

namespace GamePlayer
{
    // The audio-ad demo: a camera and LanridorAdman, which fetches an ad on its first frame and
    // shows it once it is ready. App 1 gets the VAST ad; app 2 an empty VAST, so the Mail.ru ad.
    public static class AdmanScene
    {
        public static int AppId = 1;

        public static void Build()
        {
            Camera camera = Make.Add<Camera>("Main Camera", null);
            camera.tag = "MainCamera";
            Make.Add<LanridorAdman>("LanridorAdman", null).appId = AppId;
        }
    }
}
