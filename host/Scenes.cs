// host/ stands in for the Unity player that loads the scenes: the scene list, in build order.
using TeldeVio;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The scenes of the build: the loading scene (the first), which leads to the endless battle
    /// scene that GameConfig.NextSceneName names. Scenes for the test and demo components go here.
    /// </summary>
    internal static class Scenes
    {
        public const string First = "Loading";

        public static void Register()
        {
            Layers.Register();
            Prefabs.Register();
            StandIn.RegisterScene(First, Loading);
            StandIn.RegisterScene(GameConfig.NextSceneName, BattleScene.Build);
        }

        /// <summary>
        /// A canvas with the LOADING text.
        /// </summary>
        private static void Loading()
        {
            Kit.Add<EventSystem>(null, "EventSystem");
            Kit.Add<Camera>(null, "Main Camera").gameObject.tag = "MainCamera";
            LoadingScene loading = Kit.Add<LoadingScene>(null, "Canvas", true);
            loading.loadingTxt = Kit.Add<TextMeshProUGUI>(loading.transform, "LoadingText");
        }
    }
}
