/*
 * Records gameplay statistics as named events, each with a string-keyed payload, and passes every
 * event to OnEvent. Awake publishes the instance through the static Ins and loads progress markers
 * from PlayerPrefs. Four markers (the first-arrival flag, the funnel step, the guide step and the
 * best level and wave) stop an event from being reported twice, both within a session and across
 * sessions. Restart, PVP, skill, tower and wave-done calls report every time they are called.
 * Reset wipes PlayerPrefs and reloads the markers, so each tracked event can be reported again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数据采集
/// 第一条统计 进入到战斗界面
/// </summary>
public class GA_SDK_Manager : MonoBehaviour
{
    /// <summary>
    /// These are the PlayerPrefs keys the markers persist under. Renaming one orphans the stored
    /// value and lets its event be reported again.
    /// </summary>
    string firstStartKey= "GemBattleFirstStart";
    string statisticsStr="GemBattleStatistics";
    string guideStepStr="GemBattleGuideStep";
    string maxLevelStr="GemBattleMaxLevelStr";
    string maxWaveStr = "GemBattleMaxWaveStr";

    /// <summary>
    /// Assigned in Awake with no duplicate check, so Ins returns the most recently awoken instance.
    /// </summary>
    static GA_SDK_Manager _Ins;
    public static GA_SDK_Manager Ins
    {
        get
        {
            return _Ins;
        }
    }

    bool isFirstStart;
    int statisticsStep;
    int guideStep;
    int maxLevel;
    int maxWave;
   
    private void Awake()
    {
        _Ins = this;
        // GetInt returns 0 for a missing key, so the flag stays true until ArriveBattle stores 1.
        isFirstStart =  PlayerPrefs.GetInt(firstStartKey) == 0;
        statisticsStep = PlayerPrefs.GetInt(statisticsStr);
        guideStep = PlayerPrefs.GetInt(guideStepStr);
        maxLevel = PlayerPrefs.GetInt(maxLevelStr);
        maxWave = PlayerPrefs.GetInt(maxWaveStr);
    }

    /// <summary>
    /// 重置数据
    /// </summary>
    public void Reset()
    {
        Debug.LogError("清除了数据");
        // DeleteAll clears every PlayerPrefs key, not only the keys this class uses, before the
        // markers are reread.
        PlayerPrefs.DeleteAll();
        isFirstStart = PlayerPrefs.GetInt(firstStartKey) == 0;
        statisticsStep = PlayerPrefs.GetInt(statisticsStr);
        guideStep = PlayerPrefs.GetInt(guideStepStr);
        maxLevel = PlayerPrefs.GetInt(maxLevelStr);
        maxWave = PlayerPrefs.GetInt(maxWaveStr);
    }

    /// <summary>
    /// 获取设备唯一code 暂时用不到
    /// </summary>
    /// <returns></returns>
    public string GetDeviceId()
    {
        return "";
    }

    /// <summary>
    /// SDK初始化
    /// </summary>
    /// <param name="channelId"></param>
    public void SDKInit(string channelId)
    {
        Debug.Log("Unity SDK  init begin channelId:" + channelId);

        Debug.Log("Unity SDK  init completed ");
    }

    /// <summary>
    /// 登录时候的回调
    /// </summary>
    /// <param name="deviceID"></param>
    public void Login(string deviceID)
    {
    }

    /// <summary>
    /// 第一次到大厅
    /// </summary>
    public void ArriveBattle()
    {
        // The flag and the stored 1 block any later call, in this session and in later ones, until
        // Reset.
        if (isFirstStart)
        {
            Debug.LogError("注册人数统计");
            var myDic = new System.Collections.Generic.Dictionary<string, object>
            {
                {"ArriveBattle","Done" },
            };
            OnEvent("注册人数统计",myDic);
            isFirstStart = false;
            PlayerPrefs.SetInt(firstStartKey,1);
        }
      
    }

    /// <summary>
    /// 漏斗流
    /// </summary>
    /// <param name="step"></param>
    public void Statistics(int step)
    {
        // Funnel steps only move forward. With 3 stored, calls with 2 or 3 are ignored, while a
        // call with 5 reports step 5 and skips 4.
        if (step > statisticsStep)
        {
            string stepName ="";
            // Labels: 1 login screen loaded, 2 login button clicked, 3 registration info
            // generated, 4 battle screen loaded, 5 guide step_1 reached, 6 step_1 completed.
            switch (step)
            {
                case 1:
                    stepName = "成功加载登陆界面的人数";
                    break;
                case 2:
                    stepName = "点击登陆按钮的人数";
                    break;
                case 3:
                    stepName = "成功生成注册信息的人数";
                    break;
                case 4:
                    stepName = "成功加载游戏战斗界面的人数";
                    break;
                case 5:
                    stepName = "成功进入到新手引导step_1的人数";
                    break;
                case 6:
                    stepName = "成功完成step_1的人数";
                    break;
            }
            // The step label is the key and 1 is the value, so each funnel event counts one player
            // at that step.
            var dh = new System.Collections.Generic.Dictionary<string, object>
            {
                {stepName,1 },
            };
            Debug.LogError("漏斗流统计:"+ stepName);
            OnEvent("漏斗流统计", dh);
            // Memory and PlayerPrefs are updated together so the forward-only guard holds now and
            // after a restart.
            statisticsStep = step;
            PlayerPrefs.SetInt(statisticsStr, step);
        }
     
    }

    /// <summary>
    /// 引导统计
    /// </summary>
    /// <param name="step"></param>
    public void GuideStep(int step)
    {
        // The same forward-only rule applies to guide steps. The step number is sent as a string
        // under the key Guide.
        if (step > guideStep)
        {
            Debug.LogError("引导步数统计:" + step);
            var dh = new System.Collections.Generic.Dictionary<string, object>
            {
                {"Guide",step.ToString() },
            };
            OnEvent("引导步数统计", dh);
            guideStep = step;
            PlayerPrefs.SetInt(guideStepStr, step);
        }
    
    }

    /// <summary>
    /// 玩家选择重新开始按钮点击次数
    /// </summary>
    public void OnClickRestartBtn()
    {
        Debug.LogError("重新开始按钮次数");
        // No marker is kept, so every click is reported.
        var dh = new System.Collections.Generic.Dictionary<string, object>
        {
            {"OnClickRestartBtn",1 },
        };
        OnEvent("重新开始按钮次数", dh);
    }

    /// <summary>
    /// 记录玩家使用技能宝石次数
    /// </summary>
    /// <param name="count"></param>
    public void OnUseSkill(int count)
    {
        Debug.LogError("每一轮游戏中成功使用技能宝石的次数:"+ count);
        // The count gets the suffix meaning "times", so 3 is sent as "3次".
        var dh = new System.Collections.Generic.Dictionary<string, object>
        {
            {"使用次数",count+"次" },
        };
        OnEvent("每一轮游戏中成功使用技能宝石的次数", dh);
    }

    /// <summary>
    /// 记录玩家购买的塔位置数量
    /// </summary>
    /// <param name="towerCount"></param>
    public void OnOpenTower(int towerCount)
    {
        Debug.LogError("每一轮游戏中成功开启的塔位置数量:" + towerCount);
        // Towers opened and towers bought share the same payload key and are told apart only by
        // the event name.
        var dh = new System.Collections.Generic.Dictionary<string, object>
        {
            {"购买次数",towerCount+"次" },
        };
        OnEvent("每一轮游戏中成功开启的塔位置数量", dh);
    }

    /// <summary>
    /// 记录玩家购买的塔数量
    /// </summary>
    /// <param name="buyCount"></param>
    public void OnClickTowerBuyBtn(int buyCount)
    {
        Debug.LogError("每一轮游戏中成功购买塔的数量:" + buyCount);
        var dh = new System.Collections.Generic.Dictionary<string, object>
        {
            {"购买次数",buyCount+"次" },
        };
        OnEvent("每一轮游戏中成功购买塔的数量", dh);
    }

    /// <summary>
    /// 记录用户点击PVP按钮的次数（s5）
    /// </summary>
    public void OnClickPVPBtn()
    {
        Debug.LogError("对pvp感兴趣");
        var dh = new System.Collections.Generic.Dictionary<string, object>
        {
            {"OnClickPVPBtn",1 },
        };
        OnEvent("对pvp感兴趣", dh);
    }

    /// <summary>
    /// 记录玩家最高打到第x关y波
    /// </summary>
    public void MaxWave(int level,int wave)
    {
        // A new record needs a higher level, or the same level with a higher wave. With a best of
        // level 2 wave 5, calls (3,1) and (2,6) record, while (2,5) and (1,9) do not.
        bool isNewRecord = false;
        if (level >= maxLevel)
        {
            if (level > maxLevel)
            {
                isNewRecord = true;
            }
            else
            {
                //处于最高级关卡  还能继续统计新一轮的最高波数
                if (level == maxLevel)
                {
                    if (wave > maxWave)
                    {
                        isNewRecord = true;
                    }
                }
            }
        }

        if (isNewRecord)
        {
            Debug.LogError(string.Format("玩家最高打到第{0}关{1}波",level,wave));
            var dh = new System.Collections.Generic.Dictionary<string, object>
          {
              {"MaxWave",string.Format("第{0}关{1}波",level,wave) },
          };
            OnEvent("玩家最高打到第x关y波", dh);
            // Level and wave are saved as a pair, so moving from 2/5 to (3,1) stores 3/1 and the
            // best wave falls to 1.
            maxLevel = level;
            maxWave = wave;
            PlayerPrefs.SetInt(maxLevelStr, level);
            PlayerPrefs.SetInt(maxWaveStr, wave);
        }
    }

    /// <summary>
    /// 记录玩家到达第x关y波的次数
    /// </summary>
    public void WaveDone(int level, int wave)
    {
        Debug.Log(string.Format("玩家达到第{0}关{1}波", level, wave));
        // The level and wave text is the key with a count of 1, so (2,3) reports 第2关3波 on every
        // call.
        var dh = new System.Collections.Generic.Dictionary<string, object>
        {
            {string.Format("第{0}关{1}波",level,wave),1 },
        };
        OnEvent("玩家完成第x关y波的次数", dh);
    }



    //SDK事件统计
    private void OnEvent(string actionId, System.Collections.Generic.Dictionary<string, object> dh)
    {
    }



    void OnDestroy()
    {
        Debug.Log("onDestroy");
    }
}
