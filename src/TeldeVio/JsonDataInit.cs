/*
 * Start asks the shared reader to load every table file; when all are in, InitData turns each
 * file's JSON into typed row lists, hands them to JsonDataCenter, the endless data holders and
 * GuideConfig, then raises GameConfig.JsonReadDone.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// Has the tables read at start and hands them to the data holders, then sets
    /// GameConfig.JsonReadDone.
    /// </summary>
    public class JsonDataInit : MonoBehaviour
    {
        void Start()
        {
            // InitData runs later, as the reader's callback, not during Start.
            JsonDataReader.Instance.StartRead(InitData);
        }

        void InitData()
        {
            Dictionary<string, JsonData> datas = JsonDataReader.Instance.Datas;

            // Indexing by a file name missing from Datas throws, stopping the remaining steps.
            JsonDataCenter.AddTable(Rows<buffinfo>(datas["buffinfo.json"]));
            JsonDataCenter.AddTable(Rows<skilllevelinfo>(datas["skilllevelinfo.json"]));
            JsonDataCenter.AddTable(Rows<battle>(datas["battle.json"]));
            JsonDataCenter.AddTable(Rows<geminfo>(datas["geminfo.json"]));

            EndlessPortData.SetData(Rows<endless_port>(datas["endless_port.json"]), Rows<endless_enemy>(datas["endless_enemy.json"]));
            EndlessBuffData.SetData(Rows<endless_buff>(datas["endless_buff.json"]));
            JsonDataCenter.AddTable(Rows<endless_boss>(datas["endless_boss.json"]));
            JsonDataCenter.AddTable(Rows<boss_skill>(datas["boss_skill.json"]));
            GuideConfig.showWords = JsonMapper.ToObject<string[]>(datas["GuideConfig.json"]["showWords"].ToJson());

            // Set last, so the flag means every holder above was filled.
            GameConfig.JsonReadDone = true;
        }

        static List<T> Rows<T>(JsonData table)
        {
            // Writes the table back to JSON text and maps it onto List<T>, matching keys to T's
            // public fields.
            return JsonMapper.ToObject<List<T>>(table.ToJson());
        }
    }
}
