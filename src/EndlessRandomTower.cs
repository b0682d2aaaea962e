/*
 * Picks towers for the endless mode and hands them to EndlessGameUI to place. Start copies the
 * level manager's tower library into towerArray and keeps at most the first MAX_TOWERDIS entries.
 * The draw methods then index into that list in one of three ways: by fixed slot, by a rotating
 * cursor, or by a capped redraw loop. The buy button calls onClick, which draws a tower and passes
 * it through RandomPlaceTower, where the placement level depends on how long the game has been
 * running. ChangeBtnClick and ChangeBtnClickNormal swap the button between buying and only playing
 * a sound.
 */
using System;
using System.Collections.Generic;
using TeldeVio;
using TowerDefense.Towers;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using Core.Utilities;
using DG.Tweening;
using TowerDefense.Level;
using TowerDefense.UI.HUD;
using UnityRandom = UnityEngine.Random;

public class EndlessRandomTower : Core.Utilities.Singleton<EndlessRandomTower>
{
    public static bool MAX_INTERNAL = false;
    public UnityEngine.UI.Button randomBtn;
    public Sprite buyBtnLevelUp;
    protected bool bSetBuyLvlUp;
    protected bool bCdTimeStart;
	protected float btnLvlUpCdTime;
    public static readonly int MAX_TOWERDIS = 5;
	public static float SKILL_TOWER_TIME = 30.0f;
    public static float LEVELUP_TOWER_TIME = 10.0f;
    protected List<Tower> towerArray = new List<Tower>();
    protected int rTowerIdx = 2;
    protected int maxTower;
    protected System.Random mRandom;

    //------------ For Weight Random ----------
    private int randomTotalWeight;
    private List<int> weightList;
    public Text NormalDesc;
    public Text SkillDesc;
    // Start is called before the first frame update
    void Start()
    {
        if (!EndlessLevelManager.instanceExists)
        {
            Debug.LogError("[UI] No level manager for tower list");
        }

        foreach(Tower towerModel in EndlessLevelManager.instance.TowerLibrary)
        {
            towerArray.Add(towerModel);
        }

        // Entries are trimmed from the end, so a library of 7 towers leaves indices 0 to 4 and
        // maxTower 5. A library of 5 or fewer is kept whole.
        maxTower = towerArray.Count;
        while (maxTower > MAX_TOWERDIS)
        {
            maxTower--;
            towerArray.RemoveAt(towerArray.Count - 1);
        }
		
        mRandom = new System.Random();
        bSetBuyLvlUp = false;
        bCdTimeStart = false;

        // Passing EFeatureTower.NULL makes each click draw from slots 0 to 2 in GetRandomTower.
        randomBtn.onClick.AddListener(delegate { this.onClick(EFeatureTower.NULL); });
        UpdateDescDisplay();
    }
    public void UpdateDescDisplay()
    {
        // Mathf.Min with 1 caps the value at 1, so the text shows level 1 or 2. MinLevel 0 gives
        // nextLevel 0 and shows 1, and MinLevel 3 gives nextLevel 1 and shows 2.
        int nextLevel = UnityEngine.Mathf.Min(EndlessGameUI.instance.MinLevel, 1);
        NormalDesc.text = $"购买{nextLevel + 1}级宝石";
    }
    public void ChangeBtnClickNormal()
    {
        // RemoveAllListeners runs first so the button holds only one handler at a time; otherwise
        // a click could both buy and play the disabled sound.
        randomBtn.onClick.RemoveAllListeners();
        randomBtn.onClick.AddListener(delegate { this.onClick(EFeatureTower.NULL); });
    }
	public void ChangeBtnClick()
	{
		randomBtn.onClick.RemoveAllListeners();
		// While this listener is set, a click only plays the UIDisable sound and buys nothing.
		randomBtn.onClick.AddListener(delegate { AudioSourceManager.Ins.Play(AudioEnum.UIDisable); });
	}
    public List<Tower> towerList
    {
        get { return towerArray; }
    }

    public void actionTest()
    {
        multipara((string str, string strnew)=> {
            Debug.Log(str+strnew);
        }, "Ying");

    }

    protected void actadd(string str, string strnew)
    {
        Debug.Log("这是新增的Action String:" + str);
    }

    protected void multipara(Action<string,string> act, string p1)
    {
        string huanying = "Welcome to " + p1;
        // The += builds a multicast delegate, so act runs the caller's delegate first and then
        // actadd, both with the same two arguments.
        act += new Action<string, string>(actadd);
        act(huanying, "YingYing");
    }
    /// <summary>
    /// Hands out towers round-robin over indices 2 to maxTower-1 and wraps back to 2; with maxTower
    /// 5 the sequence is 2, 3, 4, 2, and so on. The list needs more than two entries for index 2 to
    /// exist.
    /// </summary>
    public Tower getRTower()
    {
        Tower tw = towerArray[rTowerIdx];
        rTowerIdx++;
        if (rTowerIdx >= maxTower)
        {
            rTowerIdx = 2;
        }
        return tw;
    }
    /// <summary>
    /// Searches the first maxTower entries in order. A name with no match falls back to a random
    /// pick from slots 0 to 2 instead of returning null.
    /// </summary>
    public Tower getTowerByName(string name)
    {
        for(int i = 0;i < maxTower;i++)
        {
            if(name == towerArray[i].towerName)
            {
                return towerArray[i];
            }
        }
        return GetRandomTower(EFeatureTower.NULL, false);
    }
    private int GetRandomIndex(List<int> list, int totalWeight)
    {
        // Walks the cumulative weights until they reach the draw. With weights {10, 20} and total
        // 30, draws 0 to 9 give index 0 and draws 10 to 29 give index 1.
        int draw = mRandom.Next(0, totalWeight);
        // With totalWeight 0, Next returns 0, no running sum exceeds it, and the result stays -1.
        int index = -1;
        int weightSum = 0;
        for (int i = 0; i < list.Count; i++)
        {
            weightSum += list[i];
            if (weightSum > draw)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// With isRandom false, the NULL type draws from slots 0 to 2 and any other type from slots 3
    /// and 4; with isRandom true all five slots are used. This assumes towerArray holds at least
    /// five entries, and the draw uses UnityEngine.Random rather than mRandom.
    /// </summary>
    public Tower GetRandomTower(EFeatureTower towerType, bool isRandom = false)
    {
        int[] positions = new int[] {0,1,2,3,4 };
        if (!isRandom)
        {
            if(towerType == EFeatureTower.NULL)
            {
                positions = new int[] { 0, 1, 2 };
            }
            else
            {
                positions = new int[] { 3,4 };
            }
        }
        // The int overload of Range excludes the upper bound, so a three-slot array yields 0, 1 or
        // 2.
        int randomIdx = UnityEngine.Random.Range(0, positions.Length);

        return towerArray[positions[randomIdx]];
        
    }
	
    public void onClick(EFeatureTower towerType)
    {
        // In the newbie state a click only plays the UI sound and places nothing.
        if (GameConfig.IsNewbie)
        {
            AudioSourceManager.Ins.Play(AudioEnum.UI);
            return;
        }
        AudioSourceManager.Ins.Play(AudioEnum.UI);
        Tower genTower = GetRandomTower(towerType);
        // This uses Unity's bool conversion on the Tower object, so a null or destroyed tower
        // throws here.
        if (!genTower)
        {
            throw new Exception("未能成功产生Tower");
        }
        RandomPlaceTower(genTower, -1, -1, -1, -1, true);
    }
    /// <summary>
    /// A value of -1 in level, cost, posx or posy means "not given". Only level is resolved here;
    /// the rest pass straight to EndlessGameUI.RandomPlaceTower.
    /// </summary>
    public bool RandomPlaceTower(Tower tower, int level = -1, int cost = -1, int posx = -1, int posy = -1, bool isFirstAppear = false)
    {
        EndlessGameUI gameUI = EndlessGameUI.instance;

        if (gameUI.isBuilding)
        {
            gameUI.CancelGhostPlacement();
        }


        // Before LEVELUP_TOWER_TIME an unset level becomes 0; from then on it becomes MinLevel
        // capped at 1, and an explicit level is kept either way. For example, at 12 s with
        // MinLevel 2 the level becomes 1.
        if (EndlessUIStart.instance.GameStartTime >= LEVELUP_TOWER_TIME)
        {
            if (level == -1)
            {
                level = Mathf.Min(EndlessGameUI.instance.MinLevel, 1);
            }
        }
        else
        {
            if (level == -1)
                level = 0;
        }

        return gameUI.RandomPlaceTower(tower, posx, posy, level, cost, false, isFirstAppear);
    }


    /// <summary>
    /// An empty tname draws random indices below maxTower until it finds a tower whose feature is
    /// NULL. After 20 redraws it falls back to the getRTower cursor without checking the feature. A
    /// given name goes through getTowerByName instead.
    /// </summary>
    public void randomTower(int x, int y, int lvl, string tname = "")
    {
        int idx = 0;
        Tower rtower = null;
        if (tname == "")
        {
            idx = mRandom.Next(0, maxTower);
            int redrawsLeft = 20;
            while (towerArray[idx].towerFeature != EFeatureTower.NULL)
            {
                idx = mRandom.Next(0, maxTower);
                redrawsLeft--;

                if (redrawsLeft <= 0)
                {
                    // This fallback shares rTowerIdx with getRTower, so it also advances that
                    // rotation.
                    idx = rTowerIdx;
                    rTowerIdx++;
                    if (rTowerIdx >= maxTower)
                    {
                        rTowerIdx = 2;
                    }
                    Debug.LogError("超级循环发生了.");
                    break;
                }
            }
            rtower = towerArray[idx];
        }
        else
        {
            rtower = getTowerByName(tname);
        }

        // Unlike RandomPlaceTower above, the level is passed exactly as given and cost stays -1.
        EndlessGameUI.instance.RandomPlaceTower(rtower, x , y, lvl, -1, true, false);
    }

    private List<string> towerNameLis = new List<string>();
}
