using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// Reads the data files from StreamingAssets, one JSON file a table.
    /// </summary>
    public class JsonDataReader : MonoBehaviour
    {
        public static readonly string[] TableNames = new string[]
        {
            "endless_port.json",
            "endless_enemy.json",
            "endless_boss.json",
            "boss_skill.json",
            "endless_buff.json",
            "buffinfo.json",
            "skilllevelinfo.json",
            "battle.json",
            "geminfo.json",
            "GuideConfig.json"
        };

        private static JsonDataReader instance;

        /// <summary>
        /// The reader of the scene; one is made when there is none.
        /// </summary>
        public static JsonDataReader Instance
        {
            get
            {
                if (instance == null)
                {
                    new GameObject("JsonDataReader").AddComponent<JsonDataReader>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The last read tables by file name.
        /// </summary>
        public Dictionary<string, JsonData> Datas { get; private set; }

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Reads every table; callback runs once all are in.
        /// </summary>
        public void StartRead(Action callback)
        {
            string root = Application.streamingAssetsPath + "/";
            StartCoroutine(JsonController.Instance.WWWReadFromFile(root, TableNames, (datas) =>
            {
                Datas = datas;
                if (callback != null)
                {
                    callback();
                }
            }));
        }
    }
}
