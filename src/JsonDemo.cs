/*
 * Demo script that shows a loading message, starts TeldeVio.JsonDataReader with AfterRead as the
 * callback, and then shows completion with the streaming assets path. Hero and Solder rebuild
 * themselves field by field from LitJson data, reading every value through ToString and Parse.
 * Numbers stored as JSON strings, as the vector exporters write them, therefore parse the same as
 * plain numbers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class JsonDemo : MonoBehaviour
{
    public Text text;
    private void Start()
    {
        text.text = "Loading";
        TeldeVio.JsonDataReader.Instance.StartRead(AfterRead);
    }

    void AfterRead()
    {
        Debug.Log("完成");
        text.text = "完成 ,路径：" + Application.streamingAssetsPath;
    }

    IEnumerator Read(string path)
    {
        yield return new WaitForSeconds(2f);
        JsonData jsonData = JsonController.Instance.ReadFromFile(path);
        Hero hero = new Hero();
        hero.Deserialization(jsonData);
        Debug.Log(hero.startPos);
    }
}


public class Hero
{
    public int age;      //年龄
    public float height; //身高
    public string name;  //名字
    public byte gender;  //性别
    public Vector3 startPos;
    public List<Solder> mySolder; //士兵集合

    public Hero()
    {

    }
    public Hero(int age, float height, string name, byte gender, Vector3 startPos, List<Solder> mySolder)
    {
        this.age = age;
        this.height = height;
        this.name = name;
        this.gender = gender;
        this.mySolder = mySolder;
        this.startPos = startPos;
    }

    public void Deserialization(JsonData data)
    {
        // Parse uses the current culture, matching the culture the vector exporters in
        // JsonController write with.
        age = int.Parse(data["age"].ToString());
        height = float.Parse(data["height"].ToString());
        name = data["name"].ToString();
        gender = byte.Parse(data["gender"].ToString());

        startPos = new Vector3();
        startPos.x = float.Parse(data["startPos"]["x"].ToString());
        startPos.y = float.Parse(data["startPos"]["y"].ToString());
        startPos.z = float.Parse(data["startPos"]["z"].ToString());

        mySolder = new List<Solder>();
        // Each element of the mySolder array becomes one Solder, in array order; an empty array
        // gives an empty list.
        foreach (JsonData jd in data["mySolder"])
        {
            Solder s = new Solder();
            s.Deserialization(jd);
            mySolder.Add(s);
        }
    }
}

public class Solder
{
    public float[] myBullet;
    public Vector2 testV2;

    public Solder()
    {

    }
    public Solder(float[] myBullet, Vector2 testV2)
    {
        this.myBullet = myBullet;
        this.testV2 = testV2;
    }

    public void Deserialization(JsonData data)
    {
        testV2 = new Vector2();
        testV2.x = float.Parse(data["testV2"]["x"].ToString());
        testV2.y = float.Parse(data["testV2"]["y"].ToString());
        // The bullet count is unknown up front, so values collect in a list first: [1, 2.5]
        // becomes an array of 1 and 2.5.
        List<float> bullets = new List<float>();
        foreach (JsonData jd in data["myBullet"])
        {
            bullets.Add(float.Parse(jd.ToString()));
        }
        myBullet = bullets.ToArray();
    }
}
