/*
 * Lazily created singleton around LitJson that writes objects to JSON files, reads them back
 * synchronously, and loads several JSON tables one after another through UnityWebRequest inside a
 * coroutine. Its constructor registers Vector2 and Vector3 exporters with JsonMapper, so those
 * exporters exist only once Instance has been touched.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;
using System;
using TeldeVio;

public class JsonController
{
    private static JsonController _Instance = null;
    public static JsonController Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new JsonController();
            }
            return _Instance;
        }
    }

    public JsonController() //注册一些类型到JsonMapper中
    {
        //注册Vector2类型
        Action<Vector2, JsonWriter> writeVector2 = (v, w) =>
        {
            w.WriteObjectStart();
            w.WritePropertyName("x");
            // Components are written as strings in the current culture's format, so Vector2(1.5,
            // 2) becomes {"x":"1.5","y":"2"} under a culture that uses a dot decimal separator.
            w.Write(v.x.ToString());
            w.WritePropertyName("y");
            w.Write(v.y.ToString());
            w.WriteObjectEnd();
        };
        JsonMapper.RegisterExporter<Vector2>((v, w) => { writeVector2(v, w); });

        //注册Vector3类型
        Action<Vector3, JsonWriter> writeVector3 = (v, w) =>
        {
            w.WriteObjectStart();
            w.WritePropertyName("x");
            w.Write(v.x.ToString());
            w.WritePropertyName("y");
            w.Write(v.y.ToString());
            w.WritePropertyName("z");
            w.Write(v.z.ToString());
            w.WriteObjectEnd();
        };
        JsonMapper.RegisterExporter<Vector3>((v, w) => { writeVector3(v, w); });
    }

    public void Init()
    {
    }


    public void SaveJson(string path, object o)
    {
        string JsonDirPath = Path.GetDirectoryName(path);
        if (!Directory.Exists(JsonDirPath))
        {
            // WriteAllText throws if the folder is missing, so the parent folder is created first.
            Directory.CreateDirectory(JsonDirPath);
        }
        File.WriteAllText(path, JsonMapper.ToJson(o));
    }

    public JsonData ReadFromFile(string path)
    {
        string jsonString = File.ReadAllText(path);
        JsonData jsonData = JsonMapper.ToObject(jsonString);
        return jsonData;
    }

    public IEnumerator WWWReadFromFile(string root, string[] paths, Action<Dictionary<string, JsonData>> ac)
    {
        Dictionary<string, JsonData> allDatas = new Dictionary<string, JsonData>();

        for (int i = 0; i < paths.Length; i++)
        {
            string tablename = paths[i];
            // Root and table name are joined with no separator, so root must end in one: "Data/"
            // plus "hero.json" gives "Data/hero.json".
            string path = root + tablename;
            using UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();

            if (www.isHttpError || www.isNetworkError)
            {
                Debug.LogError("UnityWebRequest加载出错");
                // Any failed request ends the coroutine without calling ac, discarding the tables
                // already loaded.
                yield break;
            }
            JsonData jsonData = JsonMapper.ToObject(www.downloadHandler.text);
            // Table names are the keys, so a name repeated in paths makes Add throw.
            allDatas.Add(tablename, jsonData);
        }
        ac?.Invoke(allDatas);
    }
}
