/*
 * Drives a fixed tutorial as a numbered run of GuideEnum steps, each showing dialogue or a hint
 * through a GuidePanel that the controller adds to its own GameObject. Progress lives in shared
 * state: currentStep picks the step method, currentIndex marks the position inside it (-1 means
 * the step has not been entered), and needIndex is the position at which the step counts as done.
 * Steps move on either through OnFinishOneStep, which re-enters the same step one position later
 * or moves to the next enum value, or through EventCenter events that reset currentIndex and jump
 * straight to a named step. Finish unlocks towers, saves a completion flag and destroys the
 * object.
 */
using TeldeVio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuideCtrl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check for an existing instance, so the last one awakened is the
    /// one Ins returns.
    /// </summary>
    static GuideCtrl ins;
    public static GuideCtrl Ins { get { return ins; } }
    /// <summary>
    /// Added in Awake rather than looked up, so each GuideCtrl gets its own GuidePanel on the same
    /// GameObject; all screen work goes through it.
    /// </summary>
    GuidePanel panel;

    /// <summary>
    /// Steps mapped to an empty array show their guidance through panel calls instead of dialogue
    /// lines.
    /// </summary>
    Dictionary<GuideEnum, string[]> allGuideDic; //所有内容

    GuideEnum currentStep;        //针对哪个步骤做的改变
    int currentIndex;            //当前的进度 -1表示当前步骤没开始
    int needIndex;                //当前步骤的进度 -1表示当前步骤不用循环

    bool isShowing;               //动态展示文字的的时候 别的响应可能到达了就加速，不能超过 当前的内容

    void Awake()
    {
        ins = this;
        AddDic();
        // None matches no case in ChangeStep, so nothing runs until Init starts Step0.
        currentStep = GuideEnum.None;
        currentIndex = -1;
        panel = gameObject.AddComponent<GuidePanel>();
    }

    void Start()
    {
        // Awake has already built the dictionary and panel; Init runs before the listeners below
        // are added, so Step0 starts before any guide event can be handled.
        Init(0);

        // Each of these events moves the guide from game code; every Add has a matching Remove in
        // OnDestroy with the same method, and Finish triggers OnDestroy by destroying the object.
        EventCenter.Ins.Add((int)GuideEventId.AddCard, AddCard);
        EventCenter.Ins.Add((int)GuideEventId.CreateFireLv2, CreateFireLv2);
        EventCenter.Ins.Add((int)GuideEventId.ChargingEnd, ChargingEnd);
        EventCenter.Ins.Add((int)GuideEventId.KillDone, KillDone);
        EventCenter.Ins.Add((int)GuideEventId.GetOneTowerPos, GetOneTowerPos);
        EventCenter.Ins.Add((int)GuideEventId.CreateWaterLv1, CreateWaterLv1);
        EventCenter.Ins.Add((int)GuideEventId.DragStep, DragStep);
        EventCenter.Ins.Add((int)GuideEventId.ShowWarningTips, ShowWarningTips);
        EventCenter.Ins.Add((int)GuideEventId.CreateThirdWaveDone, CreateThirdWaveDone);
    }

    void OnDestroy()
    {
        EventCenter.Ins.Remove((int)GuideEventId.AddCard, AddCard);
        EventCenter.Ins.Remove((int)GuideEventId.CreateFireLv2, CreateFireLv2);
        EventCenter.Ins.Remove((int)GuideEventId.ChargingEnd, ChargingEnd);
        EventCenter.Ins.Remove((int)GuideEventId.KillDone, KillDone);
        EventCenter.Ins.Remove((int)GuideEventId.GetOneTowerPos, GetOneTowerPos);
        EventCenter.Ins.Remove((int)GuideEventId.CreateWaterLv1, CreateWaterLv1);
        EventCenter.Ins.Remove((int)GuideEventId.DragStep, DragStep);
        EventCenter.Ins.Remove((int)GuideEventId.ShowWarningTips, ShowWarningTips);
        EventCenter.Ins.Remove((int)GuideEventId.CreateThirdWaveDone, CreateThirdWaveDone);
    }

    /// <summary>
    /// 初始化 如果这里有role的话 会有引导完成广播事件
    /// </summary>
    public void Init(int step)
    {
        // The step argument is ignored: the guide always restarts from Step0, and CanOpenNewTower
        // stays false until Finish sets it true.
        ChangeStep(GuideEnum.Step0);
        TeldeVio.GameConfig.CanOpenNewTower = false;
    }

    void AddDic()
    {
        allGuideDic = new Dictionary<GuideEnum, string[]>();
        // Reads showWords entries 0 to 15 in order, so showWords must hold at least 16 entries or
        // Awake throws.
        allGuideDic.Add(GuideEnum.Step0, new string[] { GuideConfig.showWords[0], GuideConfig.showWords[1] });
        allGuideDic.Add(GuideEnum.Step1, new string[] { GuideConfig.showWords[2], GuideConfig.showWords[3] });
        allGuideDic.Add(GuideEnum.Step2, new string[] { GuideConfig.showWords[4], GuideConfig.showWords[5] });
        allGuideDic.Add(GuideEnum.Step3, new string[] { });
        allGuideDic.Add(GuideEnum.Step4, new string[] { GuideConfig.showWords[6] });
        allGuideDic.Add(GuideEnum.Step5, new string[] { GuideConfig.showWords[7], GuideConfig.showWords[8] });
        allGuideDic.Add(GuideEnum.Step6, new string[] { });
        allGuideDic.Add(GuideEnum.Step7, new string[] { });
        allGuideDic.Add(GuideEnum.Step8, new string[] { GuideConfig.showWords[9] });
        allGuideDic.Add(GuideEnum.Step9, new string[] { });
        allGuideDic.Add(GuideEnum.Step10, new string[] { GuideConfig.showWords[10], GuideConfig.showWords[11] });
        allGuideDic.Add(GuideEnum.Step11, new string[] { });
        allGuideDic.Add(GuideEnum.Step12, new string[] { GuideConfig.showWords[12], GuideConfig.showWords[13] });
        allGuideDic.Add(GuideEnum.Step13, new string[] { });
        allGuideDic.Add(GuideEnum.Step14, new string[] { GuideConfig.showWords[14], GuideConfig.showWords[15] });

    }

    public void ChangeStep(GuideEnum step)
    {
        currentStep = step;

        // A value with no case, such as None, still changes currentStep but runs nothing.
        switch (currentStep)
        {
            case GuideEnum.Step0:
                Step0();
                break;
            case GuideEnum.Step1:
                Step1();
                break;
            case GuideEnum.Step2:
                Step2();
                break;
            case GuideEnum.Step3:
                Step3();
                break;
            case GuideEnum.Step4:
                Step4();
                break;
            case GuideEnum.Step5:
                Step5();
                break;
            case GuideEnum.Step6:
                Step6();
                break;
            case GuideEnum.Step7:
                Step7();
                break;
            case GuideEnum.Step8:
                Step8();
                break;
            case GuideEnum.Step9:
                Step9();
                break;
            case GuideEnum.Step10:
                Step10();
                break;
            case GuideEnum.Step11:
                Step11();
                break;
            case GuideEnum.Step12:
                Step12();
                break;
            case GuideEnum.Step13:
                Step13();
                break;
            case GuideEnum.Step14:
                Step14();
                break;
            case GuideEnum.Finish:
                Finish();
                break;
        }
    }

    /// <summary>
    /// 第一步 开场白
    /// </summary>
    void Step0()
    {
        // Set before either branch so that OnFinishOneStep only hurries the text until
        // ShowWordCallBack clears the flag.
        isShowing = true;
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第1步开始, 对话");
            GA_SDK_Manager.Ins.Statistics((int)StatisticsType.FirstGuideStart);
            currentIndex = 0;
            needIndex = 2;
            panel.SetGuideUI(true);
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
        else if (currentIndex == 1)
        {
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
    }

    /// <summary>
    /// 第二步 初始化 购买火元素
    /// 使用道具点击响应的按钮
    /// </summary>
    void Step1()
    {
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第2步开始，购买火元素");
            GA_SDK_Manager.Ins.Statistics((int)StatisticsType.FirstGuideStart2);
            GA_SDK_Manager.Ins.GuideStep(1);
            currentIndex = 0;
            needIndex = 2;
            panel.SetGuideUI(false);
            // Step1 never sets isShowing, so when the panel runs Step1_1 its OnFinishOneStep
            // advances only if the last text callback cleared the flag; it then raises
            // currentIndex to 1 and re-enters here for the second prompt.
            panel.Step1(allGuideDic[currentStep][currentIndex], currentIndex, Step1_1);
        }
        else if (currentIndex == 1)
        {
            panel.Step1(allGuideDic[currentStep][currentIndex], currentIndex, Step1_2);
            // Moves to needIndex at once because no text callback will do it in this step, so the
            // OnFinishOneStep after the delay goes to Step2 instead of repeating this branch.
            currentIndex++;
        }
    }

    void Step1_1()
    {
        panel.Step1_1();
        OnFinishOneStep();
    }

    void Step1_2()
    {
        panel.Step1_2();
        StartCoroutine(AfterCreateFire());
    }
    /// <summary>
    /// 防止卡包功能出错了 按下按钮应该是不能点击的
    /// </summary>
    /// <returns></returns>
    IEnumerator AfterCreateFire()
    {
        // The step moves on only after this one-second wait, not at the moment Step1_2 runs.
        yield return new WaitForSeconds(1f);
        OnFinishOneStep();
    }

    /// <summary>
    /// 第三步 介绍火元素
    /// </summary>
    void Step2()
    {
        isShowing = true;
        // Same two-line pattern as Step0, with panel.Step2 preparing the screen before the first
        // line.
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第3步开始，介绍火元素");
            GA_SDK_Manager.Ins.GuideStep(2);
            currentIndex = 0;
            needIndex = 2;
            panel.Step2(currentIndex);
            panel.SetGuideUI(true);
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
        else if (currentIndex == 1)
        {
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
    }

    /// <summary>
    /// 第四步 引导拖拽到孵化器 合成火元素
    /// 使用拖拽
    /// </summary>
    void Step3()
    {
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第4步开始，引导合成火元素");
            GA_SDK_Manager.Ins.GuideStep(3);
            currentIndex = 0;
            needIndex = 2;
            // Only sets up the drag hint; the step ends when the AddCard event arrives, not
            // through OnFinishOneStep.
            panel.Step3(currentIndex, "");
        }
    }

    /// <summary>
    /// BeginDrag and EndDrag switch the panel between its dragging and idle hints for Step3 and
    /// leave the step state untouched.
    /// </summary>
    public void BeginDrag()
    {
        panel.Step3_2("");
    }

    public void EndDrag()
    {
        panel.Step3(0, "");
    }

    void AddCard()
    {
        // Reset so that Step4 takes its entry branch.
        currentIndex = -1;
        panel.StopShowDragPath(false);
        ChangeStep(GuideEnum.Step4);
    }

    /// <summary>
    /// 第五步 引导上阵  火元素
    /// 使用拖拽
    /// </summary>
    void Step4()
    {
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第5步开始，上阵火元素 ");
            GA_SDK_Manager.Ins.GuideStep(4);
            // needIndex keeps its value from Step3; the step is left through the CreateFireLv2
            // event.
            currentIndex = 0;
            panel.StopShowDragPath(true);
            panel.Step4(currentIndex, allGuideDic[currentStep][currentIndex]);
        }
    }

    void CreateFireLv2()
    {
        currentIndex = -1;
        panel.StopShowDragPath(true);
        ChangeStep(GuideEnum.Step5);
    }

    /// <summary>
    /// 第六步 开启第一波战斗，介绍第一波战斗情况
    /// 不是响应式的 所以一点击就响应一步
    /// </summary>
    void Step5()
    {
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第6步开始，开打第一波");
            GA_SDK_Manager.Ins.GuideStep(5);
            // currentIndex stays -1 after this branch; the ChargingEnd event later sets it to 0
            // and starts the first line of this step.
            EventCenter.Ins.BroadCast((int)GuideEventId.StartCharge);
            panel.Step5(currentIndex, "");
        }
        else if (currentIndex == 1)
        {
            isShowing = true;
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
    }

    void ChargingEnd()
    {
        // Reads currentStep, so the line comes from Step5 only while Step5 is current; from here
        // the usual two-line pattern runs and OnFinishOneStep then moves on to Step6.
        currentIndex = 0;
        needIndex = 2;
        panel.SetGuideUI(true);
        isShowing = true;
        panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
    }
    /// <summary>
    /// 第七步 出怪
    /// </summary>
    void Step6()
    {
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第7步开始，出怪");
            GA_SDK_Manager.Ins.GuideStep(6);
            panel.SetGuideUI(false);
            // Step6 is left by the KillDone event, not by OnFinishOneStep.
            EventCenter.Ins.BroadCast((int)GuideEventId.GenerateEnemy);
        }
        else if (currentIndex == 1)
        {
            isShowing = true;
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);

            EventCenter.Ins.BroadCast<int>((int)GuideEventId.AddEnemy, 200);
        }
    }

    void KillDone()
    {
        currentIndex = -1;
        ChangeStep(GuideEnum.Step7);
    }

    /// <summary>
    /// 第八步 跳过
    /// </summary>
    void Step7()
    {
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第8步开始，跳过了");
            GA_SDK_Manager.Ins.GuideStep(7);
            currentIndex = 0;
            needIndex = 1;
            panel.SetGuideUI(false);
            // Calls the event handler directly, so Step7 passes straight on to Step8 within the
            // same call and its index values are overwritten at once.
            GetOneTowerPos();
        }
    }

    /// <summary>
    /// Also registered as an event handler; it does not check the current step before jumping to
    /// Step8.
    /// </summary>
    void GetOneTowerPos()
    {
        currentIndex = -1;
        ChangeStep(GuideEnum.Step8);
    }

    void Step8()
    {
        isShowing = true;
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第9步开始,介绍水元素");
            GA_SDK_Manager.Ins.GuideStep(8);
            TeldeVio.GameConfig.CanOpenNewTower = false;

            currentIndex = 0;
            needIndex = 1;
            panel.Step8();
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
    }

    void Step9()
    {
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第10步开始，购买水元素，第二步上阵");
            GA_SDK_Manager.Ins.GuideStep(9);
            currentIndex = 0;
            needIndex = 2;
            panel.SetGuideUI(false);
            // Step9_1 advances to index 1, which re-enters here to show the second hint with no
            // callback; the step then waits for the DragStep event.
            panel.Step9("", currentIndex, Step9_1);
        }
        else if (currentIndex == 1)
        {
            panel.Step9("", currentIndex, null);
        }
    }

    void Step9_1()
    {
        panel.Step9_1();
        OnFinishOneStep();
    }

    void CreateWaterLv1()
    {
        // Changes only the screen and broadcasts ShowAllTowerPos; the step stays at Step9.
        panel.CleanMask();
        panel.StopShowDragPath(true);
        EventCenter.Ins.BroadCast((int)GuideEventId.ShowAllTowerPos);
    }

    void SkillStep()
    {
        currentIndex = -1;
        ChangeStep(GuideEnum.Step10);
    }

    void DragStep()
    {
        // Leaves Step9 for Step10 whatever index Step9 had reached.
        currentIndex = -1;
        ChangeStep(GuideEnum.Step10);
    }

    void Step10()
    {
        isShowing = true;
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第11步开始，自己编的，需要修改，反正就是引导换位置");
            GA_SDK_Manager.Ins.GuideStep(10);
            currentIndex = 0;
            needIndex = 2;
            panel.SetGuideUI(true);
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
        else if (currentIndex == 1)
        {
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
    }

    /// <summary>
    /// 第12步
    /// 拖动防风塔的位置到第四个位置
    /// </summary>
    void Step11()
    {
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第12步开始，已经换了位置");
            GA_SDK_Manager.Ins.GuideStep(11);
            currentIndex = 0;
            needIndex = 1;
            // Step11 has no dialogue and ends only when the CreateThirdWaveDone event jumps to
            // Step12.
            panel.Step11Drag(currentIndex);
        }
    }

    /// <summary>
    /// These switch the panel's Step11 hint between its dragging state 1 and idle state 0.
    /// </summary>
    public void BeginDrag11_1()
    {
        panel.Step11Drag(1);
    }
    public void EndDrag11_1()
    {
        panel.Step11Drag(0);
    }

    /// <summary>
    /// 供拖动按钮结束调用
    /// </summary>
    public void DragDone()
    {
        // Locks tower dragging once the move is done, shows panel state 2, then broadcasts
        // GenerateEnemy to start the next wave.
        TeldeVio.GameConfig.CanDragTower = false;
        CommonDebugHelper.Debug("结束拖拽");
        panel.Step11Drag(2);
        EventCenter.Ins.BroadCast((int)GuideEventId.GenerateEnemy);
    }

    /// <summary>
    /// 供拖动动画结束调用
    /// </summary>
    void ShowWarningTips()
    {
        CommonDebugHelper.Debug("这里需要显示大波敌人来袭");
        // Changes only the panel; the step still waits for CreateThirdWaveDone.
        panel.Step11_End();
    }

    void CreateThirdWaveDone()
    {
        currentIndex = -1;
        ChangeStep(GuideEnum.Step12);
    }
    /// <summary>
    /// 第13步对话 关于技能的
    /// </summary>
    void Step12()
    {
        isShowing = true;
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第13步开始，对话框说明技能");
            GA_SDK_Manager.Ins.GuideStep(12);
            currentIndex = 0;
            needIndex = 2;
            panel.Step12();
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
        else
        {
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
    }

    void Step13()
    {
        // isShowing is set though no text starts here, so an OnFinishOneStep during this step only
        // calls ShowWordImmediately; the step leaves through AfterSkillDone instead.
        isShowing = true;
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第14步开始，引导释放技能");
            GA_SDK_Manager.Ins.GuideStep(13);
            currentIndex = 0;
            needIndex = 2;
            panel.Step13("释放技能", AfterSkillDone);
        }
    }

    void AfterSkillDone()
    {
        panel.CleanMask();
        StartCoroutine(ChangeToStep14AfterDelay());
    }

    IEnumerator ChangeToStep14AfterDelay()
    {
        CommonDebugHelper.Debug("释放技能结束,这里等了1秒钟");
        yield return new WaitForSeconds(1);
        // Reset so that Step14 takes its entry branch after the one-second wait.
        currentIndex = -1;
        ChangeStep(GuideEnum.Step14);
    }

    void Step14()
    {
        isShowing = true;
        if (currentIndex == -1)
        {
            CommonDebugHelper.DebugError("第15步开始，引导释放技能");
            GA_SDK_Manager.Ins.GuideStep(14);
            currentIndex = 0;
            needIndex = 2;
            panel.Step14();
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);

        }
        else
        {
            panel.StartShowWord(allGuideDic[currentStep][currentIndex], ShowWordCallBack);
        }
    }

    void Finish()
    {
        Debug.Log("新手指导已经完成了");
        GA_SDK_Manager.Ins.GuideStep(15);
        // Unlocks opening and buying towers, records the guide as done under the GemBattleGuide
        // key, and destroys the object, which runs OnDestroy and removes every listener added in
        // Start.
        TeldeVio.GameConfig.CanOpenNewTower = true;
        TeldeVio.GameConfig.CanBuyNewTower = true;
        EventCenter.Ins.BroadCast((int)GuideEventId.New_BuyNewTower);
        PlayerPrefs.SetInt("GemBattleGuide", 1);
        Destroy(gameObject);
    }

    public void ShowWordCallBack()
    {
        isShowing = false;
        if (needIndex - currentIndex == 1)
        {
            currentIndex = needIndex;
        }
    }

    /// <summary>
    /// Shared advance for clicks and panel callbacks. While text is still showing it only finishes
    /// the text; otherwise, if currentIndex is below needIndex it steps one position and re-enters
    /// the same step method, and once they are equal it resets to -1 and goes to the next step.
    /// </summary>
    public void OnFinishOneStep()
    {
        if (isShowing)
        {
            panel.ShowWordImmediately();
        }
        else
        {
            if (needIndex - currentIndex > 0)
            {
                currentIndex++;
                ChangeStep(currentStep);
            }
            else
            {
                currentIndex = -1;
                // Adds one to the enum's numeric value, so step order follows GuideEnum's
                // numbering; after Step14 this reaches Finish only if Finish is the value right
                // after Step14, and a value with no case does nothing.
                ChangeStep(currentStep + 1);
            }
        }
    }
}
