/*
 * Test harness that, on Start, spawns the FinalPanel prefab under this object with sample score
 * data, and on enable subscribes logging handlers to events on EventCenter. Several handlers start
 * coroutines that wait one or two seconds and then broadcast the next event in the chain, such as
 * StopRestartWave, FireKillAll, UseDezhu and StopUseDezhu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldeVio;

public class TestButton : MonoBehaviour
{
    private void Start()
    {

        TestFinalPanel();
    }

    private void TestFinalPanel()
    {
        // The prefab must exist at Resources/UI/Final/FinalPanel with a FinalPanel component on
        // its root.
        FinalPanel finalpanel = Instantiate(Resources.Load<GameObject>("UI/Final/FinalPanel"),transform).GetComponent<FinalPanel>();
        finalpanel.SetData("成绩 25关 3波", 789220);
        finalpanel.SetPlayEffectAC(null);
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so these subscriptions are in place before the panel test
        // runs.
        EventCenter.Ins.Add(EventType.AddCard, () => AddCard());
        EventCenter.Ins.Add(EventType.FireTowerLv2, () => CreateFireLv2());
        EventCenter.Ins.Add(EventType.FirstWave, () => CreateFirstWave());
        EventCenter.Ins.Add(EventType.RestartWave, () => RestartWave());
        // This is the only handler with a payload, so AddGold broadcasts must carry an int.
        EventCenter.Ins.Add<int>(EventType.AddGold, (gold) => AddGold(gold));
        EventCenter.Ins.Add(EventType.WaterTowerLv1, () => CreateWaterLv1());
        EventCenter.Ins.Add(EventType.SecondWave, () => CreateSecondWave());

        EventCenter.Ins.Add(EventType.SkillRelease, () => SkillRelease());

        EventCenter.Ins.Add(EventType.GuideFinish, () => GuideFinish());
    }

    private void OnClickTowerBuyBtn()
    {
        Debug.Log("点击了TowerBuyBtn");
    }

    private void AddCard()
    {
        Debug.Log("这里需要生成一个二级宝石");
    }

    private void CreateFireLv2()
    {
        Debug.Log("生成一个2级的火焰塔");
    }

    private void CreateFirstWave()
    {
        Debug.Log("第一关小怪出木元素小怪");

        // Coroutines started here stop if this object is deactivated, so the follow-up broadcast
        // would not happen.
        StartCoroutine(CreateWave());
    }

    /// <summary>
    /// Two one-second waits: the first log comes at 1 s and StopRestartWave at 2 s. WaitForSeconds
    /// uses scaled time, so a zero time scale holds the chain.
    /// </summary>
    IEnumerator CreateWave()
    {
        yield return new WaitForSeconds(1f);
        Debug.Log("出怪完毕，等待火元素完成第一次充能");

        yield return new WaitForSeconds(1f);
        Debug.Log("火元素充能效果结束,暂停出怪");
        EventCenter.Ins.BroadCast(EventType.StopRestartWave);
    }

    private void RestartWave()
    {
        Debug.Log("恢复出怪");
        StartCoroutine(RestartWaveCoroutine());
    }

    /// <summary>
    /// Same timing as CreateWave, ending with FireKillAll at 2 s.
    /// </summary>
    IEnumerator RestartWaveCoroutine()
    {
        yield return new WaitForSeconds(1f);
        Debug.Log("出怪完毕");

        yield return new WaitForSeconds(1f);
        Debug.Log("怪物被杀光,这里需要停止出下一波怪物");
        EventCenter.Ins.BroadCast(EventType.FireKillAll);
    }

    private void AddGold(int gold)
    {
        Debug.Log("增加金钱：" + gold);
    }

    private void GetOneTowerPos()
    {
        Debug.Log("解锁了第一排第二个塔位");

        EventCenter.Ins.BroadCast(EventType.OneTowerPos);
    }

    private void CreateWaterLv1()
    {
        Debug.Log("生成一个1级的水元素塔");
    }

    private void CreateSecondWave()
    {
        Debug.Log("第二关小怪出火属性小怪");

        StartCoroutine(CreateSecondWaveCoroutine());
    }

    IEnumerator CreateSecondWaveCoroutine()
    {

        yield return new WaitForSeconds(1f);
        Debug.Log("当第二关第8波怪物生成后或玩家塔位收到第一次伤害后,这里需要暂停时间");
        EventCenter.Ins.BroadCast(EventType.UseDezhu);
    }

    void SkillRelease()
    {
        Debug.Log("释放技能");
        StartCoroutine(SkillReleaseDone());
    }

    IEnumerator SkillReleaseDone()
    {
        yield return new WaitForSeconds(1f);
        Debug.Log("技能效果播放完毕秒杀小怪后,暂停事件");
        EventCenter.Ins.BroadCast(EventType.StopUseDezhu);
    }

    void GuideFinish()
    {
        Debug.Log("新手引导流程结束");
    }
}
