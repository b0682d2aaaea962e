// host/ stands in for the Unity player that loads the scenes: the scene list, in build order.
using TeldeVio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scenes of the build: the loading scene (the first), which leads to the endless battle
    /// scene that GameConfig.NextSceneName names; and a scene for each test and demo component,
    /// started by its name (--scene JsonDemo).
    /// </summary>
    internal static class Scenes
    {
        public const string First = "Loading";

        private static bool registered;

        /// <summary>
        /// Registers once (tests that run the scenes in their own process call it too).
        /// </summary>
        public static void Register()
        {
            if (registered)
            {
                return;
            }
            registered = true;
            Prefabs.Register();
            StandIn.RegisterScene(First, Loading);
            StandIn.RegisterScene(GameConfig.NextSceneName, BattleScene.Build);
            StandIn.RegisterScene("TestButton", () => Canvas().AddComponent<TestButton>());
            StandIn.RegisterScene("JsonDemo", JsonDemoScene);
            StandIn.RegisterScene("TestTcpSocket", TestTcpSocketScene);
            StandIn.RegisterScene("ActionSwitch", ActionSwitchScene);
        }

        /// <summary>
        /// The event system, the camera and a canvas, the root of a small scene.
        /// </summary>
        private static GameObject Canvas()
        {
            Kit.Add<EventSystem>(null, "EventSystem");
            Kit.Add<Camera>(null, "Main Camera");
            return Kit.Obj(null, "Canvas", true);
        }

        /// <summary>
        /// A canvas with the LOADING text.
        /// </summary>
        private static void Loading()
        {
            LoadingScene loading = Canvas().AddComponent<LoadingScene>();
            loading.loadingTxt = Kit.Add<TextMeshProUGUI>(loading.transform, "LoadingText");
        }

        /// <summary>
        /// JsonDemo with its text.
        /// </summary>
        private static void JsonDemoScene()
        {
            GameObject canvas = Canvas();
            canvas.AddComponent<JsonDemo>().text = Kit.Add<Text>(canvas.transform, "Text");
        }

        /// <summary>
        /// TestTcpSocket with the button that calls connectTcp: the first click connects, the next send.
        /// </summary>
        private static void TestTcpSocketScene()
        {
            GameObject canvas = Canvas();
            Kit.Button(canvas.transform, "ConnectButton").onClick.AddListener(canvas.AddComponent<TestTcpSocket>().connectTcp);
        }

        /// <summary>
        /// ActionSwitch on an animated model; the A and I keys set its SkeletonAttack.
        /// </summary>
        private static void ActionSwitchScene()
        {
            Canvas();
            GameObject skeleton = Kit.Obj(null, "Skeleton");
            skeleton.AddComponent<Animator>();
            skeleton.AddComponent<ActionSwitch>();
        }
    }
}
