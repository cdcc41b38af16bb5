/*
 * Builds two small scenes from code. BuildTestAds makes a canvas with an event system, a TestAds
 * object whose loading panel, labels and bookId are set by field name, and buttons that call
 * UpdateData and Restart. BuildGecko makes a gecko object with an Animator, its character and
 * controller components, and a camera placed 1 unit up and 3 units behind the origin.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    // The demo scenes nothing loads: TestAds (the cloud sheet) and Gecko (the gecko's controls).
    public static class DemoScenes
    {
        public const string BookId = "demo";

        public static void BuildTestAds()
        {
            GameObject canvas = Make.Node("Canvas", null);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<GraphicRaycaster>();
            // The canvas's GraphicRaycaster and this EventSystem with a StandaloneInputModule are
            // what let the two buttons receive clicks.
            Make.Node("EventSystem", null).AddComponent<EventSystem>().gameObject.AddComponent<StandaloneInputModule>();

            TestAds test = Make.Add<TestAds>("TestAds", null);
            RectTransform loading = Make.Panel("LoadingPanel", canvas.transform);
            Make.Label("LoadingText", loading, "Loading...");
            // Make.Set binds by field name, so these strings must match the fields declared on
            // TestAds.
            Make.Set(test, "loadingPanel", loading.gameObject);
            Make.Set(test, "statusText", Make.Label("StatusText", canvas.transform));
            Make.Set(test, "charText", Make.Label("CharText", canvas.transform));
            Make.Set(test, "bookId", BookId);
            Make.Button("btnUpdate", canvas.transform, test, "UpdateData");
            Make.Button("btnRestart", canvas.transform, test, "Restart");
        }

        public static void BuildGecko()
        {
            GameObject gecko = Make.Node("Gecko", null);
            gecko.AddComponent<Animator>();
            gecko.AddComponent<GeckoCharactor>();
            gecko.AddComponent<GeckoUserController>();

            Camera camera = Make.Add<Camera>("Main Camera", null);
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 1, -3);
        }
    }
}
