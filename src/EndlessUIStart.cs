/*
 * Runs the endless-mode battle HUD. Awake makes sure a shared manager object exists. Start lays
 * out and hides the panels, resets the static start flags and run counters, and hooks up the skill
 * buttons and energy events. Update waits for GameConfig.JsonReadDone and checks once for the
 * newbie guide; outside the guide it counts down four seconds with one haptic pulse per step, and
 * in the guide it starts at once, so both paths start the level, the elapsed clock and the skill
 * panel. Energy lives in GameConfig.EnergyCount: EnergyUp clamps and shows it, the fire skill
 * button spends it, and Pause/Restart freeze everything in Update past the JSON check.
 */
using Core.Utilities;
using DG.Tweening;
using TeldeVio;
using MoreMountains.NiceVibrations;
using System;
using System.Collections;
using System.Collections.Generic;
using TowerDefense.Level;
using TowerDefense.UI.HUD;
using UnityEngine;
using UnityEngine.UI;

public class EndlessUIStart : Singleton<EndlessUIStart>
{
    public TMPro.TextMeshProUGUI countDownTextNew;
    public TMPro.TextMeshProUGUI timeTextNew;
    /// <summary>
    /// Seconds left in the countdown. Update resets it to 4 on the first unpaused frame outside the
    /// guide, so this starting value is never the one counted down.
    /// </summary>
    protected float secToDo = 3f;
    public GameObject SettlementUI;
    private bool firstStart = true;
    public Image uiStartMssk;
    public AudioSource bgMusic;
    /// <summary>
    /// These static flags are reset in Start, so each load of the scene runs the start sequence
    /// again.
    /// </summary>
    public static bool bFirstLoaded;
    public static bool bGameStart;
    /// <summary>
    /// Elapsed play time in seconds. It grows only while bGameStart is set and the HUD is not
    /// paused, and GameStartTime exposes it read-only.
    /// </summary>
    protected float startTime = 0;
    public float GameStartTime
    {
        get
        {
            return startTime;
        }
    }
    protected bool bossCreate = false;
    /// <summary>
    /// One flag per countdown step, so each haptic fires once although its branch runs every frame:
    /// index 3 for "3", 2 for "2", 1 for "1", 0 for "GO!".
    /// </summary>
    protected bool[] bVibrate;
    protected override void Awake()
    {
        base.Awake();
        // The manager object is built only when none named ManagerRoot is found, so a later load
        // reuses it instead of adding a second set of managers.
        if (GameObject.Find("ManagerRoot") == null)
        {
            GameObject go = new GameObject("ManagerRoot");
            go.AddComponent<DoNotDestory>();
            go.AddComponent<MasterSocket>();
            go.AddComponent<GA_SDK_Manager>();
            go.AddComponent<AudioSourceManager>();
            go.AddComponent<JsonDataReader>();
            go.AddComponent<JsonDataInit>();
        }
        firstStart = true;
    }

    private void Start()
    {
        InitSDK();

        bGameStart = false;
        bFirstLoaded = false;
        GameConfig.CreateRandomTower = true;

        //1: 最后3-2秒震动\n2: 最后2~1\n 3:最后一秒\n 4:正式开始震动一下\n
      
        bVibrate = new bool[4];
        bVibrate[0] = bVibrate[1] = bVibrate[2] = bVibrate[3] = false;

        EndlessBuffSelect.instance.HideBuffUI();
        SettlementUI.transform.Find("BgMask").GetComponent<EndlessSettlement>().Init();
        SettlementUI.SetActive(false);

        EndlessMaskUI.instance.Hide();
        EndlessBossHPManager.instance.HideHP();
        EndlessScoreManager.instance.HideScore();

        //iPhoneX或异形屏幕需偏移整体UI
        var effectScale = 0.06666667f;
        RectTransform rectTransform = GetComponent<RectTransform>();
        // Vertical shift for the HUD panels, which is zero when localScale.x equals effectScale.
        // With localScale.x 0.05 and a height of 1500: (0.06666667 / 0.05 - 1) * 750 = 0.3333 *
        // 750 = 250.
        var offectY = (effectScale / rectTransform.localScale.x - 1)*(rectTransform.sizeDelta.y*0.5f);
        tmpOffect = new Vector2(0, offectY);
        // Bottom panels move up by the full offset, while the top panels below move down by half
        // of it (125 in the example above).
        transform.Find("Panel/Bottom").GetComponent<RectTransform>().anchoredPosition += tmpOffect;
        transform.Find("Panel/TowerBuyBtn").GetComponent<RectTransform>().anchoredPosition += tmpOffect;
        transform.Find("Panel/SwitchSpeed").GetComponent<RectTransform>().anchoredPosition += tmpOffect;
        transform.Find("Panel/BossHPBar").GetComponent<RectTransform>().anchoredPosition -= tmpOffect*0.5f;
        transform.Find("Panel/Score").GetComponent<RectTransform>().anchoredPosition -= tmpOffect * 0.5f;
        transform.Find("Panel/TimeInfo").GetComponent<RectTransform>().anchoredPosition -= tmpOffect * 0.5f;
        // The dark background follows the same rule: its lower edge rises by the offset and its
        // upper edge drops by half.
        darkGroundImg.GetComponent<RectTransform>().offsetMin += tmpOffect;
        darkGroundImg.GetComponent<RectTransform>().offsetMax -= tmpOffect*0.5f;
        darkGroundImg.SetActive(false);

        // Per-run counters; OnClickFireSkillBtn adds to EndlessPortUseSkillTowerCount.
        GameConfig.EndlessOpenAttackTowerCount = 0;
        GameConfig.EndlessBuyTowerCount = 0;
        GameConfig.EndlessPortUseSkillTowerCount = 0;

        // AudioSourceManager.Ins here relies on InitSDK having added one if none existed.
        AudioSourceManager.Ins.Play(AudioEnum.BGM2);

        //技能
        energyText = transform.Find("Panel/Energy/EnergyShow/EnergyText").GetComponent<TMPro.TextMeshProUGUI>();
        fireEnergyImg = transform.Find("Panel/Energy/FireSkillBtn/Image").GetComponent<Image>();
        bombEnergyImg = transform.Find("Panel/Energy/BombSkillBtn/Image").GetComponent<Image>();
        fireEnergyBgImg = transform.Find("Panel/Energy/FireSkillBtn").GetComponent<Image>();
        bombEnergyBgImg = transform.Find("Panel/Energy/BombSkillBtn").GetComponent<Image>();
        // This particle effect doubles as the skill-ready state. EnergyUp plays it when energy
        // reaches fireSkillCost and checks isPlaying, so the state switches only when the
        // threshold is crossed.
        energyPS = transform.Find("Panel/Energy/FireSkillBtn/Effect_UI_JiNengTuBiao/03 (7)").GetComponent<ParticleSystem>();
        fireEnergyBgImg.color = normalColor; 
        transform.Find("Panel/Energy/FireSkillBtn").GetComponent<Button>().onClick.AddListener(OnClickFireSkillBtn);
        transform.Find("Panel/Energy/BombSkillBtn").GetComponent<Button>().onClick.AddListener(OnClickBombSkillBtn);

        //没红蓝点控制，关掉
        transform.Find("Panel/Energy").gameObject.SetActive(false);
        // Both stay hidden until JsonDataReadDone shows them when the game starts.
        transform.Find("Panel/BuffPreviewButton").gameObject.SetActive(false);
        //数值初始化
        GameConfig.EnergyCount = 0;
        GameConfig.SkillLevel = 1;
        // The costs are still 0 here; they are read from the data tables only in JsonDataReadDone.
        energyText.text = GameConfig.EnergyCount.ToString();
        fireSkillLevelText = transform.Find("Panel/Energy/FireSkillBtn/Level/Text").GetComponent<Text>();
        bombSkillLevelText = transform.Find("Panel/Energy/BombSkillBtn/Level/Text").GetComponent<Text>();
        bombEnergyBgImg.gameObject.SetActive(false);
        // Energy arrives as an int delta through the event centre; skill level-ups arrive as a
        // parameterless event.
        EventCenter.Ins.Add<int>((int)EventCenterEnum.能量, EnergyUp);
        EventCenter.Ins.Add((int)EventCenterEnum.技能升级, SkillLevelUpBuff);
    }

    private int fireSkillID = 99902;//火技能ID
    private int bombSkillID = 99901;//炸弹技能ID
    /// <summary>
    /// Opaque and fully transparent white. EnergyUp swaps the fire button background to disColor
    /// while the skill is ready.
    /// </summary>
    Color normalColor = new Color(1, 1, 1, 1f);
    Color disColor = new Color(1, 1, 1, 0f);
    /// <summary>
    /// Runs once, on the first Update after the data is read. Pausing makes Update return before
    /// the start branch, so the level starts only after the guide's first-wave event calls Restart.
    /// </summary>
    void CheckIsNewbie()
    {
        if (GameConfig.IsNewbie)
        {
            Debug.Log("开始新手引导");
            GameConfig.CanDragTower = false;
            Pause();
            HideUIMask();
            countDownTextNew.text = "";
            countDownTextNew.gameObject.SetActive(false);
            // The guide panel is shifted by the same tmpOffect, which Start has already computed.
            var guide = Instantiate(Resources.Load<GameObject>("UI/Guide/GuidePanel") , transform.Find("Panel"));
            guide.GetComponent<RectTransform>().offsetMin += tmpOffect;
            AddGuideEvent();
            transform.Find("Panel/SwitchSpeed").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called once, on the frame the game starts in either Update branch. Costs come from the
    /// current skill level and energyMax from the battle entry with id 22. Until this runs
    /// energyMax is 0, so any energy added earlier is clamped to 0.
    /// </summary>
    void JsonDataReadDone()
    {
        transform.Find("Panel/Energy").gameObject.SetActive(true);
        transform.Find("Panel/BuffPreviewButton").gameObject.SetActive(true);
        fireSkillCost = JsonDataCenter.GetSkillLevelInfo(fireSkillID, GameConfig.SkillLevel).cost;
        bombSkillCost = JsonDataCenter.GetSkillLevelInfo(bombSkillID, GameConfig.SkillLevel).cost;
        energyMax = JsonDataCenter.GetById<battle>(22).value;
        ShowSkillCosts();
    }

    /// <summary>
    /// Writes both skill costs on their buttons, then EnergyUp(0) re-evaluates the ready effect
    /// against them.
    /// </summary>
    void ShowSkillCosts()
    {
        transform.Find("Panel/Energy/FireSkillBtn/Image/EnergyText").GetComponent<TMPro.TextMeshProUGUI>().text = fireSkillCost.ToString();
        transform.Find("Panel/Energy/BombSkillBtn/Image/EnergyText").GetComponent<TMPro.TextMeshProUGUI>().text = bombSkillCost.ToString();
        EnergyUp(0);
    }

    /// <summary>
    /// Toggles the background only when its state differs.
    /// </summary>
    public void SetDarkGround(bool isOn)
    {
        if (darkGroundImg.activeSelf != isOn)
        {
            darkGroundImg.SetActive(isOn);
        }
    }

    /// <summary>
    /// Adds the analytics and audio managers to this object when no instance exists, so the calls
    /// below and the music in Start find one.
    /// </summary>
    void InitSDK()
    {
        if (GA_SDK_Manager.Ins == null)
        {
            gameObject.AddComponent<GA_SDK_Manager>();
        }
        GA_SDK_Manager.Ins.ArriveBattle();
        GA_SDK_Manager.Ins.Statistics(4);

        if (AudioSourceManager.Ins == null)
        {
            gameObject.AddComponent<AudioSourceManager>();
        }
    }

    public void ShowUIMask()
    {
        uiStartMssk.gameObject.SetActive(true);
    }


    public void HideUIMask()
    {
        uiStartMssk.gameObject.SetActive(false);
    }

    /// <summary>
    /// Zero-pads whole seconds to two digits: 7.9 gives "07" and 42.3 gives "42".
    /// </summary>
    protected string ConvertSec(float sec)
    {
        if (sec < 10)
        {
            return "0" + Math.Floor(sec).ToString();
        }
        return Math.Floor(sec).ToString();
    }

    /// <summary>
    /// Formats as mm:ss. For 125, minute is 2.083, so the result is "02:" + ConvertSec(5) =
    /// "02:05". 600 gives "10:00", and past 99 minutes the minute part grows to three digits.
    /// </summary>
    protected string ConvertTime(float sec)
    {
        if (sec < 60f)
        {
            return "00:" + ConvertSec(sec);
        }
        else
        {
            float minute = sec / 60f;
            if (minute < 10f)
            {
                return "0" + Math.Floor(minute).ToString() + ":" + ConvertSec(sec % 60);
            }
            return Math.Floor(minute).ToString() + ":" + ConvertSec(sec % 60);
        }
    }

    ///新手引导相关

    private void AddGuideEvent()
    {
        // Registered only when CheckIsNewbie finds the guide active. These handlers place towers,
        // start, pause and restart waves, and set gold and energy.
        EventCenter.Ins.Add((int)EventCenterEnum.创建火3级建筑, CreateFireLv2);
        EventCenter.Ins.Add((int)EventCenterEnum.开始第一波, CreateFirstWave);
        EventCenter.Ins.Add((int)EventCenterEnum.再来一波, RestartWave);
        EventCenter.Ins.Add<int>((int)EventCenterEnum.增加金币, AddGold);
        EventCenter.Ins.Add((int)EventCenterEnum.创建水1级建筑, CreateWaterLv1);
        EventCenter.Ins.Add((int)EventCenterEnum.开始第2波, CreateSecondWave);
        EventCenter.Ins.Add((int)EventCenterEnum.开始最后一波, CreateThirdWave);

        EventCenter.Ins.Add((int)EventCenterEnum.最后一波完成, CreateThirdWaveDone);
        EventCenter.Ins.Add<int>((int)EventCenterEnum.新手引导的能量, GuideEnergyUp);
        EventCenter.Ins.Add((int)EventCenterEnum.引导结束, NewbieGuideEnd);
        EventCenter.Ins.Add<Vector3>((int)EventCenterEnum.播放建筑升级动画, GuidePlayUpgradeEffect);
    }

    private void CreateFireLv2()
    {
        var tower = EndlessRandomTower.instance.getTowerByName("GrowUpTower");
        // Places the named tower at grid cell (2, 3) with 2 as the third argument; CreateWaterLv1
        // makes the same call with cell (1, 3) and 1.
        EndlessGameUI.instance.PlaceTowerForce(tower, new IntVector2(2, 3), 2 , true);
    }

    private void CreateFirstWave()
    {
        Restart();
        // Unpauses the HUD so Update's guide branch starts the level, then listens for the fire
        // tower finishing its charge.
        EventCenter.Ins.Add((int)EventCenterEnum.火塔充能满了, OnFireTowerChargeEnd);
    }

    private void OnFireTowerChargeEnd()
    {
        Pause();
        EndlessLevelManager.instance.PauseWave();
        // Unsubscribes itself so the pause happens only the first time the charge fills, then
        // tells the guide the fight may go on.
        EventCenter.Ins.Remove((int)EventCenterEnum.火塔充能满了, OnFireTowerChargeEnd);
        EventCenter.Ins.BroadCast((int)EventCenterEnum.当战斗可以继续);
    }

    private void RestartWave()
    {
        Restart();
        // Unpauses the HUD first, then the level manager's wave.
        EndlessLevelManager.instance.RestartWave();
    }

    private void AddGold(int gold)
    {
        EndlessLevelManager.instance.Currency.AddCurrency(gold);
    }

    private void GuidePlayAppearEffect(Vector3 worldPos)
    {
        EndlessGameUI.instance.PlayAppearEffectGuide(worldPos);
    }

    private void GuidePlayUpgradeEffect(Vector3 worldPos)
    {
        EndlessGameUI.instance.GuidePlayUpgradeEffect(worldPos);
    }

    private void CreateWaterLv1()
    {
        var tower = EndlessRandomTower.instance.getTowerByName("BlinkTower");
        EndlessGameUI.instance.PlaceTowerForce(tower, new IntVector2(1, 3), 1 , true);
    }

    private void CreateSecondWave()
    {
        EndlessLevelManager.instance.NewbieUpdateLevel();
        // beginDragStep is true only between the second and third guide waves; CreateThirdWave
        // clears it and sets guideThirdWaveStep.
        beginDragStep = true;
    }
    public bool beginDragStep;
    public bool guideThirdWaveStep;

    private void CreateThirdWave()
    {
        CommonDebugHelper.Debug("开始下一关");
        EndlessLevelManager.instance.NewbieUpdateLevel();
        beginDragStep = false;
        guideThirdWaveStep = true;
    }

    private void CreateThirdWaveDone()
    {
        EndlessLevelManager.instance.PauseWave();
    }

    private void SkillRelease()
    {
        //释放技能

        int skillLevel = 1;

        int line = 1;
       
        EndlessWaveLineManager.instance.PlayWaveLineEffect(line);
        AgentInsManager.instance.ExecWavelineAttack(line, fireSkillID, skillLevel);
        GameConfig.EndlessPortUseSkillTowerCount += 1;
        StartCoroutine(BroadcastBossClickableAfterDelay());
    }

    IEnumerator BroadcastBossClickableAfterDelay()
    {
        yield return new WaitForSeconds(1);
        EventCenter.Ins.BroadCast((int)EventCenterEnum.可以点BOSS);
    }

    void NewbieGuideEnd()  
    { 
        // Clearing IsNewbie sends later Update frames to the normal branch, but bGameStart is
        // already set, so no countdown runs.
        EndlessLevelManager.instance.RestartWave();
        GameConfig.IsNewbie = false;
        transform.Find("Panel/SwitchSpeed").gameObject.SetActive(true);
    }

    Vector2 tmpOffect;

    public GameObject darkGroundImg;
    protected void Update()
    {
        // Until the data tables are read, nothing else here runs, not even the clock.
        if (firstStart)
        {
            if (!GameConfig.JsonReadDone)
            {
                return;
            }
            firstStart = false;
            CheckIsNewbie();
        }

        // While paused, both the clock and the countdown stand still.
        if (isPause)
        {
            return;
        }

        if (bGameStart)
        {
            startTime += Time.deltaTime;
            // The time is rounded up, so 0.2 s of play shows "00:01".
            timeTextNew.text = ConvertTime((float)Math.Ceiling(startTime));
        }

        if (!GameConfig.IsNewbie)
        {
            if (!bFirstLoaded && !bGameStart)
            {
                bFirstLoaded = true;
                // Starting at 4 gives each label a full second: 4 to 3 shows "3", 3 to 2 shows
                // "2", 2 to 1 shows "1", and 1 to 0 shows "GO!".
                secToDo = 4f;
            }

            if (bFirstLoaded && !bGameStart)
            {
                secToDo -= Time.deltaTime;
                countDownTextNew.gameObject.SetActive(true);

                if (secToDo >= 3)
                {
                    countDownTextNew.text = "3";
                    if (!bVibrate[3])
                    {
                        bVibrate[3] = true;
                        MMVibrationManager.Haptic(HapticTypes.SoftImpact);
                    }
                }
                else if (secToDo >= 2 && secToDo < 3)
                {
                    countDownTextNew.text = "2";
                    if (!bVibrate[2])
                    {
                        bVibrate[2] = true;
                        MMVibrationManager.Haptic(HapticTypes.MediumImpact);
                    }
                }
                else if (secToDo >= 1 && secToDo < 2)
                {
                    countDownTextNew.text = "1";
                    if (!bVibrate[1])
                    {
                        bVibrate[1] = true;
                        MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
                    }
                }
                else if (secToDo < 1)
                {
                    countDownTextNew.text = "GO!";
                    if (!bVibrate[0])
                    {
                        bVibrate[0] = true;
                        MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
                    }
                }

                // On the frame secToDo drops to 0 or below, "GO!" is cleared at once and the
                // level, clock, skill panel and music start. bGameStart then keeps this block from
                // running again.
                if (secToDo <= 0)
                {
                    HideUIMask();
                    countDownTextNew.text = "";
                    countDownTextNew.gameObject.SetActive(false);
                    bGameStart = true;
                    EndlessLevelManager.instance.StartLevel();
                    timeTextNew.gameObject.SetActive(true);

                    JsonDataReadDone();
                    if (bgMusic != null)
                    {
                        bgMusic.Play();
                    }
                }
            }
        }
        else
        {
            if (!bFirstLoaded && !bGameStart)
            {
                // In the guide there is no countdown: the first unpaused frame starts everything
                // directly.
                bFirstLoaded = true;
            }
            if (bFirstLoaded && !bGameStart)
            {
                bGameStart = true;
                EndlessLevelManager.instance.StartLevel();
                timeTextNew.gameObject.SetActive(true);

                JsonDataReadDone();
                if (bgMusic != null)
                {
                    bgMusic.Play();
                }
            }
        }
    }

    TMPro.TextMeshProUGUI energyText;
    Image fireEnergyImg;
    Image bombEnergyImg;
    Image fireEnergyBgImg;
    Image bombEnergyBgImg;
    ParticleSystem energyPS;
    int fireSkillCost;
    int bombSkillCost;
    int energyMax;
    Text fireSkillLevelText;
    Text bombSkillLevelText;

    void OnClickFireSkillBtn()
    {
        // Energy is spent through EnergyUp so the counter and ready effect refresh. The attack
        // then hits every wave line at the current skill level.
        if (GameConfig.EnergyCount >= fireSkillCost)
        {
            EnergyUp(-fireSkillCost);
            Debug.Log("释放了火技能" + GameConfig.SkillLevel);
            EndlessWaveLineManager.instance.PlayAllWaveLineEffect();
            AgentInsManager.instance.ExecAllWavelineAttack(fireSkillID, GameConfig.SkillLevel);
            GameConfig.EndlessPortUseSkillTowerCount += 1;
        }
    }

    void OnClickBombSkillBtn()
    {

    }

    public void GuideEnergyUp(int count)
    {
        // Sets the energy to an absolute value; EnergyUp(0) then clamps it and refreshes the
        // display.
        GameConfig.EnergyCount = count;
        EnergyUp(0);
    }

    /// <summary>
    /// Adds upCount, caps the total at energyMax and redraws. With energyMax 10, cost 6 and 4
    /// energy, EnergyUp(3) gives 7, so the effect starts, the background turns transparent and the
    /// icon hides; spending 6 leaves 1 and reverses all three.
    /// </summary>
    void EnergyUp(int upCount)
    {
        GameConfig.EnergyCount += upCount;
        if (GameConfig.EnergyCount > energyMax)
        {
            GameConfig.EnergyCount = energyMax;
        }
        energyText.text = GameConfig.EnergyCount.ToString();
        if (GameConfig.EnergyCount >= fireSkillCost)
        {
            if (!energyPS.isPlaying)
            {
                energyPS.Play();
                fireEnergyBgImg.color = disColor;
                fireEnergyImg.gameObject.SetActive(false);
            }
        }
        else
        {
            if (energyPS.isPlaying)
            {
                energyPS.Stop();
                fireEnergyBgImg.color = normalColor;
                fireEnergyImg.gameObject.SetActive(true);
            }
        }
    }

    private void SkillLevelUpBuff()
    {
        // The skill level is capped at 5. Costs are reloaded for the new level and shown.
        if (GameConfig.SkillLevel < 5)
        {
            GameConfig.SkillLevel += 1;
            fireSkillCost = JsonDataCenter.GetSkillLevelInfo(fireSkillID, GameConfig.SkillLevel).cost;
            bombSkillCost = JsonDataCenter.GetSkillLevelInfo(bombSkillID, GameConfig.SkillLevel).cost;
            Debug.Log(string.Format("技能最高5级,当前技能等级：{0}  fireSkillCost:{1}  ", GameConfig.SkillLevel,fireSkillCost));
            // ShowSkillCosts then re-checks readiness against the new cost. If 6 energy was enough
            // at cost 5 but the next level costs 8, the ready effect stops.
            fireSkillLevelText.text = "Lv." + GameConfig.SkillLevel;
            bombSkillLevelText.text = "Lv." + GameConfig.SkillLevel;
            ShowSkillCosts();
        }
    }

    bool isPause = false;
    /// <summary>
    /// Freezes only this HUD's Update; waves are paused separately through EndlessLevelManager.
    /// </summary>
    public void Pause()
    {
        isPause = true;
    }

    public void Restart()
    {
        isPause = false;
    }

    public bool IsGameRunning
    {
        get
        {
            return !isPause;
        }
    }
}
