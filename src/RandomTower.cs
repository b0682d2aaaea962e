/*
 * Draws towers for the player's buy button and for the opponent, and asks GameUI to place them.
 * Start copies the level manager's library into two lists, one per side, keeping at most
 * MAX_TOWERDIS entries. The first GetRandomTower call loads position weights from JsonDataCenter
 * and shuffles both lists. Each draw picks a position by weight and moves the chosen tower to the
 * end of its list, so weights belong to positions, not to towers. Update shows a countdown on the
 * button up to LEVELUP_TOWER_TIME and then swaps its sprite; from that time on, towers are placed
 * at level 1 instead of 0.
 */
using System;
using System.Collections.Generic;
using TeldeVio;
using TowerDefense.Towers;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using TMPro;
using Core.Extensions;
using Core.Utilities;
using DG.Tweening;
using TowerDefense.Level;
using TowerDefense.UI.HUD;
using UnityRandom = UnityEngine.Random;

public class RandomTower : Core.Utilities.Singleton<RandomTower>
{
    public static bool MAX_INTERNAL = false;
    public UnityEngine.UI.Button randomBtn;
    public UnityEngine.UI.Image cdTimeBg;
    public TextMeshProUGUI cdTimeText;
    public Sprite buyBtnLevelUp;
    protected bool bSetBuyLvlUp;
    protected bool bCdTimeStart;
	protected float btnLvlUpCdTime;
    public static readonly int MAX_TOWERDIS = 5;
	public static float SKILL_TOWER_TIME = 30.0f;
    public static float LEVELUP_TOWER_TIME = 10.0f;
    protected List<Tower> towerArray = new List<Tower>();
    protected List<Tower> aiTowerArray = new List<Tower>();
    protected int rTowerIdx = 2;
    protected int maxTower;
	
    private bool firstDeploy;
    protected System.Random mRandom;

    //------------ For Weight Random ----------
    private int randomTotalWeight;
    private List<int> weightList;
    /// <summary>
    /// This flag is set by the first GetRandomTower call, so the weights are loaded and the lists
    /// shuffled only once per instance.
    /// </summary>
    private bool isInitFightData = false;
    // Start is called before the first frame update
    void Start()
    {
        if (!LevelManager.instanceExists)
        {
            Debug.LogError("[UI] No level manager for tower list");
        }

        foreach(Tower towerModel in LevelManager.instance.towerLibrary)
        {
            towerArray.Add(towerModel);
            aiTowerArray.Add(towerModel);
        }

        maxTower = towerArray.Count;
        // Both lists are trimmed together, so they hold the same towers before the first shuffle.
        while (maxTower > MAX_TOWERDIS)
        {
            maxTower--;
            towerArray.RemoveAt(towerArray.Count - 1);
            aiTowerArray.RemoveAt(aiTowerArray.Count - 1);
        }
		
        mRandom = new System.Random();
        bSetBuyLvlUp = false;
        bCdTimeStart = false;

		cdTimeBg.gameObject.SetActive(false);
		cdTimeText.text = "";
    }
	
    public List<Tower> towerList
    {
        get { return towerArray; }
    }
    // Update is called once per frame
    void Update()
    {
        // Nothing in Update runs until the game start time is positive.
        float gst = Core.Utilities.Singleton<UIStart>.instance.gameStartTime;
        if (gst <= 0f)
            return;

		// The countdown starts once the time left before LEVELUP_TOWER_TIME falls to
		// JsonDataCenter.TOWERLVLUP_CDTIME or below. If that value is 5, it starts at 5 s of game
		// time with 5 s left.
		if (!bCdTimeStart && LEVELUP_TOWER_TIME - gst <= JsonDataCenter.TOWERLVLUP_CDTIME)
		{
			bCdTimeStart = true;
			btnLvlUpCdTime = LEVELUP_TOWER_TIME - gst;
			cdTimeBg.gameObject.SetActive(true);
		}
		
        // Once LEVELUP_TOWER_TIME has passed, the sprite is swapped a single time and the
        // countdown is hidden. bSetBuyLvlUp then stops the block below from writing the text
        // again.
        if (!bSetBuyLvlUp && gst > LEVELUP_TOWER_TIME)
        {
            bSetBuyLvlUp = true;
            randomBtn.GetComponent<Image>().sprite = buyBtnLevelUp;
			cdTimeBg.gameObject.SetActive(false);
			cdTimeText.text = "";
        }

		if (!bSetBuyLvlUp && bCdTimeStart)
		{
			btnLvlUpCdTime -= Time.deltaTime;
			
			// Ceiling rounds up to whole seconds, so 3.2 s left shows "4s".
			int ceilVal = ((int)Math.Ceiling(btnLvlUpCdTime));
			string showStr = ceilVal.ToString() + "s";
			cdTimeText.text = showStr;
		}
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
    /// <summary>
    /// Builds a comma-separated string starting from element 0, stepping the index with the Next
    /// extension until it returns false, and logs the result.
    /// </summary>
    protected void testList()
    {
        List<int> testList = new List<int>();
        testList.Add(10);
        testList.Add(15);
        testList.Add(20);
        testList.Add(30);
        testList.Add(100);

        int idx = 0;
        string testStr = testList[0].ToString();
        bool result = testList.Next(ref idx, false);
        while (result)
        {
            testStr += ",";
            testStr += testList[idx];
            result = testList.Next(ref idx, false);
        }
        Debug.Log("The Final Test List String is:" + testStr);
    }
    protected void multipara(Action<string,string> act, string p1)
    {
        string huanying = "Welcome to " + p1;
        act += new Action<string, string>(actadd);
        act(huanying, "YingYing");
    }
    protected void testCode()
    {
    }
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
    /// Sets firstDeploy on the first call and returns 3 on every call.
    /// </summary>
    protected int customTowerBuy()
    {
        if (!firstDeploy)
        {
            firstDeploy = true;
        }
        return 3;
    }
    /// <summary>
    /// A name with no match falls back to a weighted draw over the whole player list, and that draw
    /// also reorders the list.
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
        return GetRandomTower(false, false);
    }

    /// <summary>
    /// Plays a haptic, then returns early if the button is missing or not interactable. Otherwise
    /// it stops running tweens, resets the scale and shrinks the button to 0.92 over 0.15 s as a
    /// press effect. onTouchExit and onClick restore scale 1.
    /// </summary>
    public void onRandomButtonDown()
    {
        MMVibrationManager.Haptic(HapticTypes.MediumImpact);
        if (!randomBtn || !randomBtn.interactable)
            return;

        randomBtn.transform.DOKill();

        randomBtn.transform.localScale = new Vector3(1, 1, 1);
        Sequence seq = DOTween.Sequence();
        Tweener first = randomBtn.transform.DOScale(0.92f, 0.15f);
        seq.Append(first);
    }
    public void onTouchExit()
    {
        randomBtn.transform.DOKill();
        recoverBtnScale();
    }

    protected void recoverBtnScale()
    {
        randomBtn.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Walks the cumulative weights until they pass the draw. With weights {5, 15} and total 20,
    /// draws 0 to 4 give 0 and draws 5 to 19 give 1; with total 0 the result is -1.
    /// </summary>
    private int GetRandomIndex(List<int> list, int totalWeight)
    {
        int randomIndex = mRandom.Next(0, totalWeight);

        int index = -1;
        int tempWeight = 0;
        for (int i = 0; i < list.Count; i++)
        {
            tempWeight += list[i];
            if (tempWeight > randomIndex)
            {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// weightList is indexed by list position, both through indexList and in the full-list draw.
    /// The weight data from JsonDataCenter therefore needs an entry for every position that gets
    /// drawn.
    /// </summary>
    public Tower GetRandomTower(bool isOppo, bool onlySpawnElf = true)
    {
        if (!isInitFightData)
        {
            isInitFightData = true;
            weightList = new List<int>();
            List<posWeight> weightData = JsonDataCenter.GetList<posWeight>();
            randomTotalWeight = 0;
            for (int i = 0; i < weightData.Count; i++)
            {
                weightList.Add(weightData[i].weight);
                randomTotalWeight += weightData[i].weight;
            }

            // Shuffling once gives each side its own random order, and the weights then apply to
            // that order.
            GameUtils.Shuffle(towerArray);
            GameUtils.Shuffle(aiTowerArray);
        }
        Tower gt = null;

        List<Tower> list = isOppo ? aiTowerArray : towerArray;

        // onlySpawnElf limits the draw to towers whose feature is NULL, each weighted by its
        // current position. With such towers at positions 0 and 2 and weights {10, 5, 30},
        // position 0 wins 10 in 40 draws and position 2 wins 30 in 40.
        if (onlySpawnElf)
        {
            List<int> indexList = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].towerFeature == EFeatureTower.NULL)
                    indexList.Add(i);
            }
            if (indexList.Count == 0)
            {
                Debug.LogError("--------------------- 没有上阵精灵宝石 ---------------------");
                return null;
            }

            int totalWeight = 0;
            List<int> elfWeight = new List<int>();
            for (int i = 0; i < indexList.Count; i++)
            {
                totalWeight += weightList[indexList[i]];
                elfWeight.Add(weightList[indexList[i]]);
            }

            // If every candidate weight is 0, the pick is uniform among the candidates instead.
            int random = totalWeight == 0 ? mRandom.Next(0, indexList.Count) : GetRandomIndex(elfWeight, totalWeight);
            gt = list[indexList[random]];
        }
        else
        {
            //拿权重
            int random = randomTotalWeight == 0 ? mRandom.Next(0, list.Count) : GetRandomIndex(weightList, randomTotalWeight);
            // random is a position in the list, so which tower comes out depends on the list's
            // current order.
            gt = list[random];
        }

        // Moving the drawn tower to the end changes which tower sits at each weighted position for
        // the next draw. With list A, B, C and B drawn, the list becomes A, C, B.
        list.Remove(gt);
        list.Add(gt);

        return gt;
    }
	
    public void onClick()
    {
        testCode();
        recoverBtnScale();
        // Up to SKILL_TOWER_TIME the player only gets towers whose feature is NULL; after that,
        // any tower in the list can be drawn.
        Tower genTower = GetRandomTower(false, (Core.Utilities.Singleton<UIStart>.instance.gameStartTime <= SKILL_TOWER_TIME));
        if (!genTower)
        {
            throw new Exception("未能成功产生Tower");
        }

        RandomPlaceTower(genTower, false);
    }

    /// <summary>
    /// With allTower true the draw covers the whole opponent list; with false it is limited to
    /// NULL-feature towers. The tower is placed for the opponent and also returned.
    /// </summary>
    public Tower randomOpponentTower(bool allTower = true)
    {
        Tower genTower = GetRandomTower(true, !allTower);
        if (!genTower)
        {
            throw new Exception("未能成功产生Tower");
        }
        RandomPlaceTower(genTower, true);
        return genTower;
    }

    /// <summary>
    /// Both sides use level 1 from LEVELUP_TOWER_TIME on and level 0 before it, and both pass -1,
    /// -1 as the position. Only the player side cancels a ghost placement first.
    /// </summary>
    public void RandomPlaceTower(Tower tower, bool isOpponent)
    {
        GameUI reftUI = Core.Utilities.Singleton<GameUI>.instance;

        if (isOpponent)
        {
            if (Core.Utilities.Singleton<UIStart>.instance.gameStartTime >= LEVELUP_TOWER_TIME)
            {
                reftUI.RandomOpponentTower(tower, -1, -1, 1);
            }
            else
            {
                reftUI.RandomOpponentTower(tower, -1, -1, 0);
            }
        }
        else
        {
            if (reftUI.isBuilding)
            {
                reftUI.CancelGhostPlacement();
            }


            if (Core.Utilities.Singleton<UIStart>.instance.gameStartTime >= LEVELUP_TOWER_TIME)
            {
                    reftUI.RandomPlaceTower(tower, -1, -1, 1, false);

            }
            else
            {
                reftUI.RandomPlaceTower(tower, -1, -1, 0, false);
            }
        }


    }

    /// <summary>
    /// An empty tname draws random indices below maxTower until a NULL-feature tower turns up.
    /// After 20 redraws it takes the next index of the getRTower rotation instead. The level is
    /// passed exactly as given.
    /// </summary>
    public void randomTower(int x, int y, int lvl, string tname = "")
    {
        int idx = 0;
        Tower rtower = null;
        if (tname == "")
        {
            idx = mRandom.Next(0, maxTower);
            int revTimes = 20;
            while (towerArray[idx].towerFeature != EFeatureTower.NULL)
            {
                idx = mRandom.Next(0, maxTower);
                revTimes--;

                if (revTimes <= 0)
                {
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
        Core.Utilities.Singleton<GameUI>.instance.RandomPlaceTower(rtower, x , y, lvl, true);
    }
}
