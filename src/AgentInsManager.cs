/*
 * Keeps track of live agents on two sides, player-side and opponent. Each side has one flat list
 * and five per-line WaveLineAgentInsMgr buckets, indexed by the agent's waveLineID. addAgent and
 * removeAgent keep the flat list and the buckets in step. Each frame, Update re-sorts both flat
 * lists to cache the highest-health agent, the nearest agent and top-five lists by health and by
 * distance. Targeting queries read those caches or the per-line buckets. The skill methods (bomb,
 * wave line, explosion, chain) damage agents chosen by position, line or list order, show damage
 * text for non-opponent agents, and broadcast a multi-kill event. All lists and arrays are created
 * in Start, so any call that touches them must come after it.
 */
using UnityEngine;
using System.Collections.Generic;
using ActionGameFramework.Health;
using TowerDefense.Agents;
using TowerDefense.Level;
using Core.Health;
using TowerDefense.Targetting;
using Core.Utilities;
using TeldeVio;
using System;
using TowerDefense.Towers;
using TowerDefense.UI.HUD;
using DG.Tweening;

/// <summary>
/// Holds the agents of a single wave line. listAgent returns the internal list itself, so the
/// in-place sort in getMinDisAgent also reorders what every caller holding that list sees.
/// </summary>
public class WaveLineAgentInsMgr
{
    protected List<Agent> agentInsList;

    /// <summary>
    /// AgentInsManager sets this to the 0-based array slot the bucket sits in, 0 to 4.
    /// </summary>
    public int waveLineID { get; set; }

    protected Vector3 targetPosition;

    public WaveLineAgentInsMgr( int waveID )
    {
        waveLineID = waveID;
        agentInsList = new List<Agent>();
    }

    public void addAgentIns( Agent ag )
    {
        agentInsList.Add( ag );
    }

    public void delAgentIns( Agent ag )
    {
        // List.Remove deletes only the first matching entry and does nothing if the agent is
        // absent, so a double removal is harmless.
        agentInsList.Remove( ag );
    }

    /// <summary>
    /// Counts only MonsterAgent entries, so BubbleBomb and other agent types in the same list are
    /// left out. StartExplodeAttack uses this count to decide whether an explosion has anything to
    /// hit.
    /// </summary>
    public int getAgentInsNum()
    {
        int num = 0;
        for ( int i = 0; i < agentInsList.Count; i++ )
        {
            if ( agentInsList[i].AgentType == SpawnAgentType.MonsterAgent )
            {
                num++;
            }
        }

        return num;
    }

    public List<Agent> listAgent {
        get { return agentInsList; }
    }

    /// <summary>
    /// Sorts the line's list in place by ascending distanceToDest and returns its first entry, or
    /// null when the line is empty. With _noPoison it returns the first entry whose bInPoison is
    /// false, or null if all are poisoned. Example: distances 5, 2, 9 sort to 2, 5, 9 and the agent
    /// at 2 is returned; if that agent is poisoned and _noPoison is set, the agent at 5 is
    /// returned.
    /// </summary>
    public Agent getMinDisAgent( bool _noPoison = false )
    {
        if (agentInsList.Count == 0) { return null; }

        agentInsList.Sort(delegate (Agent left, Agent right)
        {
            if (left.distanceToDest > right.distanceToDest)
                return 1;
            else if (left.distanceToDest == right.distanceToDest)
                return 0;
            else
                return -1;
        });
        if (_noPoison)
        {
            for (int i = 0; i < agentInsList.Count; i++)
            {
                if (!agentInsList[i].bInPoison)
                {
                    return agentInsList[i];
                }
            }
            return null;
        }

        return agentInsList[0];
    }

}

/// <summary>
/// 池中敌人管理
/// </summary>
public class AgentInsManager : Singleton<AgentInsManager>
{
    /// <summary>
    /// Static, so it is shared by every instance. moveAllAgentToCenter sets it to true and only
    /// restartLevel sets it back to false.
    /// </summary>
    public static bool bBossCreateState = false;
    public GameObject posResetFx;
    public GameObject lightBoltFx;
    public GameObject lightHitFx;

    /// <summary>
    /// Prefab that is instantiated once per side at the gathering point in moveAllAgentToCenter.
    /// </summary>
    public ParticleSystem centMovEffect;

    /// <summary>
    /// Caps the size of the top-by-health and top-by-distance lists and the number of random draws
    /// in getAgentListRandom.
    /// </summary>
    protected readonly int MAX_ATTCNT = 5;
    /// <summary>
    /// Flat list of non-opponent agents. The fields after it are caches that updateAgent clears and
    /// rebuilds every frame.
    /// </summary>
    protected List<Agent> agentInsList;
    protected Agent agentMinDis;
    protected List<Targetable> agentInRange;
    protected List<Targetable> agentListMaxHp;
    protected Agent agentMaxHp;

    /// <summary>
    /// Opponent counterparts of the fields above, rebuilt by updateOpponentAgent.
    /// </summary>
    protected List<Agent> oppoAgentInsList;
    protected Agent oppoAgentMinDis;
    protected List<Targetable> oppoAgentInRange;
    protected List<Targetable> oppoAgentListMaxHp;
    protected Agent oppoAgentMaxHp;

    protected System.Random mRand;

    //Agents ordered by WaveLine
    protected WaveLineAgentInsMgr[] agentWaveLineArray;
    /// <summary>
    /// Five buckets for opponent agents, indexed the same way as agentWaveLineArray.
    /// </summary>
    protected WaveLineAgentInsMgr[] oppoAgentWaveLineArray;

    /// <summary>
    /// Scratch buffer for GetMinDisAgent: own line, left neighbour, right neighbour. The recursive
    /// calls use forceGet and return before writing to it, so the slots are not overwritten while
    /// in use.
    /// </summary>
    protected Agent[] agentTmpArr = new Agent[3];

    void Start()
    {
        agentInsList = new List<Agent>();
        agentInRange = new List<Targetable>();
        agentListMaxHp = new List<Targetable>();

        oppoAgentInsList = new List<Agent>();
        oppoAgentInRange = new List<Targetable>();
        oppoAgentListMaxHp = new List<Targetable>();

        // Five lines per side. Array slots 0 to 4 are addressed directly by ag.waveLineID and by
        // the 0-based line arguments of other methods.
        agentWaveLineArray = new WaveLineAgentInsMgr[5];
        for ( int i = 0; i < agentWaveLineArray.Length; i++ )
        {
            agentWaveLineArray[i] = new WaveLineAgentInsMgr( i );
        }

        oppoAgentWaveLineArray = new WaveLineAgentInsMgr[5];
        for ( int i = 0; i < oppoAgentWaveLineArray.Length; i++ )
        {
            oppoAgentWaveLineArray[i] = new WaveLineAgentInsMgr( i );
        }

        mRand = new System.Random();
    }

    public WaveLineAgentInsMgr[] getOppoWaveLineList()
    {
        return oppoAgentWaveLineArray;
    }

    public WaveLineAgentInsMgr[] GetWaveLineList()
    {
        return agentWaveLineArray;
    }

    /// <summary>
    /// waveLineId is 1-based here, so 3 affects slot 2, and -1 affects every line. A value of 0 or
    /// above 5 matches no slot and changes nothing.
    /// </summary>
    public void SetWaveLineCanMove( int waveLineId, bool canMove, bool isOppo )
    {
        WaveLineAgentInsMgr[] waveLineList;
        if ( isOppo ) waveLineList = getOppoWaveLineList();
        else waveLineList = GetWaveLineList();

        for ( int i = 0; i < waveLineList.Length; i++ )
        {
            if ( i == waveLineId - 1 || waveLineId == -1 )
            {
                List<Agent> ags = waveLineList[i].listAgent;
                for(int j = 0; j < ags.Count; ++j )
                {
                    ags[j].CanMove = canMove;
                }
            }
        }
    }

    //return agents in tunel tunel
    public List<Agent> GetAgentsByTunel( int tunel, bool isOppo = false )
    {
        WaveLineAgentInsMgr[] waveLineList;
        if ( isOppo ) waveLineList = getOppoWaveLineList();
        else waveLineList = GetWaveLineList();

        List<Agent> destList = new List<Agent>();
        for ( int i = 0; i < waveLineList.Length; i++ )
        {
            WaveLineAgentInsMgr ins = waveLineList[i];
            if ( i == tunel - 1 )
            {
                for ( int j = 0; j < ins.listAgent.Count; j++ )
                {
                    if ( ins.listAgent[j].AgentType == SpawnAgentType.MonsterAgent )
                    {
                        destList.Add( ins.listAgent[j] );
                    }
                }

                return destList;
            }
        }

        return null;
    }

    public List<Agent> agentList {
        get { return agentInsList; }
    }

    public List<Agent> oppoAgentList {
        get { return oppoAgentInsList; }
    }

    //Agent with shortest distance
    public Agent MinDisAgent {
        get { return agentMinDis; }
    }


    public Agent GetMinDisAgent( int lineid, bool oppo, bool forceGet = false, bool noPoison = false )
    {
        if ( lineid >= agentWaveLineArray.Length )
        {
            return null;
        }
        if ( lineid < 0)
        {
            return null;
        }

        Agent agRet;
        if ( oppo )
        {
            agRet = oppoAgentWaveLineArray[lineid].getMinDisAgent(noPoison);
        }
        else
        {
            agRet = agentWaveLineArray[lineid].getMinDisAgent( noPoison );
        }

        // forceGet returns only this line's own result, with no neighbour comparison; the
        // recursive neighbour lookups below use it.
        if ( forceGet )
        {
            return agRet;
        }

        agentTmpArr[0] = agRet;

        // Outside endless mode the nearest agents on the two adjacent lines compete as well; in
        // endless mode only the own line counts.
        if(!EndlessLevelManager.instanceExists)
        {
            Agent agleft = GetMinDisAgent( lineid - 1, oppo, true, noPoison );
            Agent agright = GetMinDisAgent( lineid + 1, oppo, true, noPoison );
            agentTmpArr[1] = agleft;
            agentTmpArr[2] = agright;
        }else
        {
            agentTmpArr[1] = null;
            agentTmpArr[2] = null;
        }

        // Picks the smallest distanceToDest among up to three candidates. Example: own 8, left 3,
        // right null gives the left agent. The comparison is strict, so on a tie the earlier slot
        // wins, own line first.
        float minDistance = 100000000f;
        int nearestIdx = -1;
        for ( int i = 0; i < agentTmpArr.Length; i++ )
        {
            if ( agentTmpArr[i] != null )
            {
                if ( agentTmpArr[i].distanceToDest < minDistance )
                {
                    nearestIdx = i;
                    minDistance = agentTmpArr[i].distanceToDest;
                }
            }
        }

        // No candidate at all. If the poison filter was on, the lookup is repeated without it so
        // that a poisoned agent can still be returned; otherwise null.
        if ( nearestIdx < 0 )
        {
            if ( noPoison )
            {
                return GetMinDisAgent( lineid, oppo, forceGet, false );
            }
            else
            {
                return null;
            }
        }

        return agentTmpArr[nearestIdx];
    }

    //Agents in attack range
    public List<Targetable> AgentInRange {
        get{ return agentInRange;}
    }


    public Agent oppoMinDisAgent {
        get{ return oppoAgentMinDis;}
    }


   	/// <summary>
   	/// Returns the value cached by the last per-frame update. It is null when that side was empty,
   	/// or when removeAgent cleared it after the update.
   	/// </summary>
   	public Agent getMaxHpAgent(bool opponent)
	{
        if ( opponent )
        {
            return oppoAgentMaxHp;
        }

     	return agentMaxHp;
    }

    public List<Targetable> getAgentListMaxHp( bool opponent )
    {
        if ( opponent )
        {
            return oppoAgentListMaxHp;
        }

        return agentListMaxHp;
    }

    /// <summary>
    /// Makes up to MAX_ATTCNT independent random draws with replacement, so one agent can be added
    /// more than once and there may be fewer distinct agents than draws. Each pick is kept only if
    /// its opponentAgent flag matches the requested side. An empty side gives an empty list.
    /// </summary>
    public List<Targetable> getAgentListRandom(bool opponent)
    {
        List<Agent> ags;
        List<Targetable> ret = new List<Targetable>();
        if ( opponent )
        {
            ags = oppoAgentInsList;
        }
        else
        {
            ags = agentInsList;
        }

        int takeCount = MAX_ATTCNT;
        if ( ags.Count < takeCount )
        {
            takeCount = ags.Count;
        }
        for ( int i = 0; i < takeCount; i++ )
        {
            int idx = mRand.Next( 0, ags.Count );
            if ( ags[idx].opponentAgent == opponent )
            {
                ret.Add( ags[idx] );
            }
        }

        return ret;
    }


    /// <summary>
    /// Uniform pick from the side's flat list; null when that side has no agents.
    /// </summary>
    public Agent getRandomAgent( bool opponent )
    {
        List<Agent> ags;
        if ( opponent )
        {
            ags = oppoAgentInsList;
        }
        else
        {
            ags = agentInsList;
        }

        if(ags.Count == 0)
        {
            return null;
        }

        int nid = mRand.Next( 0, ags.Count);
        return ags[nid];
    }

    //oppoent agents in attack range
    public List<Targetable> OppoAgentInRange {
        get{return oppoAgentInRange;}
    }


    /// <summary>
    /// Rebuilds the player-side caches. It sorts by descending healthVal to fill agentMaxHp and
    /// agentListMaxHp, then re-sorts by ascending distance to fill agentMinDis and agentInRange.
    /// The flat list stays in distance order until addAgent appends a new agent at the end, and
    /// StartChainAttack's successor choice depends on that order.
    /// </summary>
    protected void updateAgent()
    {
        agentInRange.Clear();
        agentListMaxHp.Clear();
        agentMinDis = null;
        agentMaxHp = null;
        if(agentInsList.Count == 0)
        {
            return;
        }
        // Descending health: the agent with the higher healthVal sorts first.
        agentInsList.Sort(delegate(Agent left, Agent right)
        {
            if ( left.healthVal < right.healthVal )
                return 1;
            else if ( left.healthVal == right.healthVal )
                return 0;
            else
                return -1;
        });

        //HP最大敌人
        agentMaxHp = agentInsList[0];

        // At most MAX_ATTCNT (5) of the top entries are taken. For example, 7 agents give 5
        // entries and 3 agents give 3. Opponent agents inside that window are skipped, not
        // replaced, so the lists can hold fewer than takeCount.
        int takeCount = MAX_ATTCNT;
        if(agentInsList.Count < takeCount)
        {
            takeCount = agentInsList.Count;
        }
        for(int i = 0; i < takeCount; i++)
        {
            if(!agentInsList[i].opponentAgent)
            {
                agentListMaxHp.Add( agentInsList[i] );
            }
        }

        // Ascending distanceToDest, so agentInRange ends up holding the nearest takeCount
        // non-opponent agents.
        agentInsList.Sort(delegate (Agent left, Agent right)
        {
            if (left.distanceToDest > right.distanceToDest)
                return 1;
            else if (left.distanceToDest == right.distanceToDest)
                return 0;
            else
                return -1;
        });

        //Agent min distance
        agentMinDis = agentInsList[0];

        for(int i = 0; i < takeCount; i++)
        {
            if(!agentInsList[i].opponentAgent)
            {
                agentInRange.Add( agentInsList[i] );
            }
        }
    }

    /// <summary>
    /// Turns off Targetter searching and sets the boss-creation flag. Each agent's node is reset
    /// with SetNode(null, -1), then DOTween moves its transform on x and z only, over 0.9 seconds,
    /// leaving y alone. One effect is spawned per side, and 1.0 second later releaseAllCenterAgent
    /// removes every non-boss agent.
    /// </summary>
    public void moveAllAgentToCenter()
    {
        float fTime = 0.9f;
        Targetter.bSearchTarget = false;
        bBossCreateState = true;
        
        int nCount = agentInsList.Count;
        Vector3 cenPos = GetCenterPos( false );
        for (int i = 0; i < nCount; i++)
        {           
            agentInsList[i].SetNode(null, -1);

            UnityEngine.AI.NavMeshAgent nav = agentInsList[i].navMeshAgent;
            nav.transform.DOMoveX(cenPos.x, fTime); 
            nav.transform.DOMoveZ(cenPos.z, fTime); 
        }

        ParticleSystem fx = Instantiate(centMovEffect);
        fx.transform.position = cenPos;
        // Simulate(0) followed by Play restarts the freshly instantiated system from time zero.
        fx.Simulate(0);
        fx.Play();

        nCount = oppoAgentInsList.Count;
        cenPos = GetCenterPos( true );
        for ( int i = 0; i < nCount; i++ )
        {
            oppoAgentInsList[i].SetNode( null, -1 );

            UnityEngine.AI.NavMeshAgent nav = oppoAgentInsList[i].navMeshAgent;
            nav.transform.DOMoveX( cenPos.x, fTime );
            nav.transform.DOMoveZ( cenPos.z, fTime );
        }
        fx = Instantiate( centMovEffect );
        fx.transform.position = cenPos;
        fx.Simulate( 0 );
        fx.Play();

        // Invoke looks the method up by name, so renaming releaseAllCenterAgent breaks this call
        // without a compile error. The extra 0.1 seconds lets the 0.9-second tweens finish first.
        Invoke("releaseAllCenterAgent", fTime + 0.1f);
    }

    /// <summary>
    /// Resets only the static boss flag; Targetter.bSearchTarget is not restored here.
    /// </summary>
    public void restartLevel()
    {
        bBossCreateState = false;
    }

    /// <summary>
    /// Walks each list backward so that, if Agent.Remove takes the agent out of this list, the
    /// entries not yet visited keep their indices. Boss agents are kept.
    /// </summary>
    protected void releaseAllCenterAgent()
    {
        for(int i = agentInsList.Count - 1; i >= 0; i --)
        {
            if (!agentInsList[i].bBoss)
            {
                agentInsList[i].Remove();
            }
        }

        for(int i = oppoAgentInsList.Count - 1; i >= 0; i --)
        {
            if(!oppoAgentInsList[i].bBoss)
            {
                oppoAgentInsList[i].Remove();
            }
        }
    }

    /// <summary>
    /// 获取中位置
    /// </summary>
    /// <param name="oppo"></param>
    /// <returns></returns>
    public Vector3 GetCenterPos( bool oppo )
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Opponent mirror of updateAgent: same two sorts and the same cap, but it keeps the entries
    /// whose opponentAgent is true.
    /// </summary>
    protected void updateOpponentAgent()
    {
        oppoAgentInRange.Clear();
        oppoAgentListMaxHp.Clear();
        oppoAgentMinDis = null;
        oppoAgentMaxHp = null;
        if(oppoAgentInsList.Count == 0)
        {
            return;
        }
        oppoAgentInsList.Sort(delegate (Agent left, Agent right)
        {
            if (left.healthVal < right.healthVal)
                return 1;
            else if (left.healthVal == right.healthVal)
                return 0;
            else
                return -1;
        });

        oppoAgentMaxHp = oppoAgentInsList[0];
        int takeCount = MAX_ATTCNT;
        if ( oppoAgentInsList.Count < MAX_ATTCNT )
        {
            takeCount = oppoAgentInsList.Count;
        }
        for(int i = 0; i < takeCount; i++)
        {
            if(oppoAgentInsList[i].opponentAgent)
            {
                oppoAgentListMaxHp.Add( oppoAgentInsList[i] );
            }
        }

        oppoAgentInsList.Sort(delegate (Agent left, Agent right)
        {
            if (left.distanceToDest > right.distanceToDest)
                return 1;
            else if (left.distanceToDest == right.distanceToDest)
                return 0;
            else
                return -1;
        });
        oppoAgentMinDis = oppoAgentInsList[0];

        for(int i = 0; i < takeCount; i++)
        {
            if(oppoAgentInsList[i].opponentAgent)
            {
                oppoAgentInRange.Add( oppoAgentInsList[i] );
            }
        }
    }

    public void updateInsMgrPos( bool opponent )
    {
        if(opponent)
        {
            updateOpponentAgent();
        }else
        {
            updateAgent();
        }
    }

    /// <summary>
    /// slevel is passed as slevel + 1 to the lookup. Agents on every line of the chosen side are
    /// tested by distance in the XZ plane against the radius in atcmod[1]. Damage is
    /// floor(skilleffect[2] + skilleffect[1] / 100 * maxHealth). Example: skilleffect[1] = 10,
    /// skilleffect[2] = 50 and maxHealth 305 give 50 + 30.5 = 80.5, floored to 80.
    /// </summary>
    public void ExecBombAttack( Vector3 pos, int sid, int slevel, bool opponent = false )
    {
        skilllevelinfo skinfo = JsonDataCenter.GetSkillLevelInfo(sid, slevel+1 );
        if (skinfo == null)
        {
            return;
        }

        WaveLineAgentInsMgr[] waveLineList;
        if (opponent)
        {
            waveLineList = oppoAgentWaveLineArray;

        }else
        {
            waveLineList = agentWaveLineArray;
        }
        
        // Zeroing y on both points makes height differences ignored by the radius test.
        pos.y = 0;
        // atcmod needs at least two entries before index 1 can be read as the radius.
        if(skinfo.atcmod.Count < 2)
        {
            return;
        }
        float radius = skinfo.atcmod[1];
        int normalMonsterDeadCount = 0;
        for ( int i = 0; i < waveLineList.Length; i++ )
        {
            WaveLineAgentInsMgr ins = waveLineList[i];
            for(int j = 0; j < ins.listAgent.Count; j++ )
            {
                Agent ag = ins.listAgent[j];
                Vector3 agpos = ag.transform.position;
                agpos.y = 0;
                float dis = Vector3.Distance(agpos, pos);
                if (radius < dis)
                {
                    continue;
                }

                // Sampled before damage, so only agents that this blast kills add to the kill
                // count.
                bool isDead = ag.isDead;

                // Bubble bombs in range take no damage. Instead they get an event carrying their
                // Id and the buff's last value, and only when buff 3 exists and its first
                // buff_func is 3.
                if (ag.AgentType == SpawnAgentType.BubbleBomb )
                {
                    buffinfo buff = JsonDataCenter.GetBuffFromId(3);
                    if (buff == null || buff.buff_func[0] != 3) continue;

                    EventCenter.Ins.BroadCast<int,int>((int)CTTEventId.BubbleBombAtkHit, (ag as BubbleBombAgent).Id, buff.last);
                    continue;
                }

                float damage = skinfo.skilleffect[2];
                damage += skinfo.skilleffect[1] / 100f * ag.configuration.maxHealth;
                damage = (float)Math.Floor(damage);
                ag.TakeDamage(damage, agpos, null);
                if ( !ag.opponentAgent )
                {
                    if ( GameUI.instanceExists )
                    {
                        GameUI.instance.generateBloodText( agpos, damage );
                    } else if ( EndlessGameUI.instanceExists )
                    {
                        EndlessGameUI.instance.generateBloodText( agpos, damage );
                    }
                }

                if ( !isDead && ag.isDead )
                {
                    normalMonsterDeadCount ++;
                }

                // Only agents that survive the hit receive buff effect 3.
                if (!ag.isDead)
                {
                    ag.SetAgentBuffEffect(3);
                }
            }
        }

        // The multi-kill event fires only for two or more kills in a single blast.
        if( normalMonsterDeadCount > 1 )
        {
            EventCenter.Ins.BroadCast<int>( (int)CTTEventId.MultipleKillAchievement, normalMonsterDeadCount );
        }

    }

    /// <summary>
    /// waveline is a 0-based array index, unlike the 1-based tunel of GetAgentsByTunel. Every live
    /// agent on that line is hit, with the same damage formula as ExecBombAttack.
    /// </summary>
    public void ExecWavelineAttack( int waveline, int sid, int slevel, bool opponent = false )
    {
        skilllevelinfo skinfo = JsonDataCenter.GetSkillLevelInfo( sid, slevel + 1 );
        if ( skinfo == null )
        {
            return;
        }

        WaveLineAgentInsMgr waveline_ins;
        if(opponent)
        {
            waveline_ins = oppoAgentWaveLineArray[waveline];

        }else
        {
            waveline_ins = agentWaveLineArray[waveline];
        }
        if(waveline_ins == null)
        {
            return;
        }

        List<Agent> agentList = waveline_ins.listAgent;

        int normalMonsterDeadCount = 0;
        // Walks backward and skips agents that are already dead. A bubble bomb is not damaged; a
        // remove event is broadcast for it, and it still adds to the kill count.
        for ( int i = agentList.Count - 1; i >= 0; i-- )
        {
            Agent ag = agentList[i];
            if ( ag.isDead ) continue;

            if ( ag.AgentType == SpawnAgentType.BubbleBomb )
            {
                EventCenter.Ins.BroadCast<int>( (int)CTTEventId.RemoveBubbleBombAgent, (ag as BubbleBombAgent).Id );
                ++normalMonsterDeadCount;
            }else
            { 

                Vector3 agpos = ag.transform.position;               

                float damage = skinfo.skilleffect[2];
                damage += skinfo.skilleffect[1] / 100f * ag.configuration.maxHealth;
                damage = (float)Math.Floor(damage);
                ag.TakeDamage(damage, agpos, null);
                if ( !ag.opponentAgent )
                {
                    if ( GameUI.instanceExists )
                    {
                        GameUI.instance.generateBloodText( agpos, damage );
                    } else if ( EndlessGameUI.instanceExists )
                    {
                        EndlessGameUI.instance.generateBloodText( agpos, damage );
                    }
                }

                ag.PlayFireSkillHit();

                if (ag.isDead)
                {
                    ++normalMonsterDeadCount;
                }
            }
        }

        if(normalMonsterDeadCount > 1)
        {
            EventCenter.Ins.BroadCast<int>( (int)CTTEventId.MultipleKillAchievement, normalMonsterDeadCount );
        }
    }

    /// <summary>
    /// Applies the wave-line attack to every line of one side. Each line counts its own kills, so
    /// two kills on each of two lines give two multi-kill events of 2 each, not one event of 4.
    /// </summary>
    public void ExecAllWavelineAttack(int sid, int slevel, bool opponent = false)
    {
        skilllevelinfo skinfo = JsonDataCenter.GetSkillLevelInfo(sid, slevel + 1);
        if (skinfo == null)
        {
            return;
        }

        WaveLineAgentInsMgr waveline_ins;
        if (opponent)
        {
            for (int i = 0; i < oppoAgentWaveLineArray.Length; ++i)
            {
                waveline_ins = oppoAgentWaveLineArray[i];
                ApplyWavelineAttack(skinfo, waveline_ins, sid, slevel);
            }
        }
        else
        {
            for (int i = 0; i < agentWaveLineArray.Length; ++i)
            {
                waveline_ins = agentWaveLineArray[i];
                ApplyWavelineAttack(skinfo, waveline_ins, sid, slevel);
            }
        }
    }

    /// <summary>
    /// Per-line body shared by ExecAllWavelineAttack; it returns quietly for a null bucket.
    /// </summary>
    private void ApplyWavelineAttack(skilllevelinfo slinfo, WaveLineAgentInsMgr wavelineIns, int sid, int slevel)
    {
        if(wavelineIns == null)
        {
            return;
        }

        List<Agent> agentList = wavelineIns.listAgent;
        int normalMonsterDeadCount = 0;
        for (int i = agentList.Count - 1; i >= 0; i--)
        {
            Agent ag = agentList[i];
            if (ag.isDead) continue;

            if (ag.AgentType == SpawnAgentType.BubbleBomb)
            {
                EventCenter.Ins.BroadCast<int>((int)CTTEventId.RemoveBubbleBombAgent, (ag as BubbleBombAgent).Id);
                ++normalMonsterDeadCount;
            }
            else
            {
                Vector3 agpos = ag.transform.position;               

                float damage = slinfo.skilleffect[2];
                damage += slinfo.skilleffect[1] / 100f * ag.configuration.maxHealth;
                damage = (float)Math.Floor(damage);
                ag.TakeDamage(damage, agpos, null);
                if (!ag.opponentAgent)
                {
                    if (GameUI.instanceExists)
                    {
                        GameUI.instance.generateBloodText(agpos, damage);
                    }
                    else if (EndlessGameUI.instanceExists)
                    {
                        EndlessGameUI.instance.generateBloodText(agpos, damage);
                    }
                }

                ag.PlayFireSkillHit();

                if (ag.isDead)
                {
                    ++normalMonsterDeadCount;
                }
            }
            
        }

        if (normalMonsterDeadCount > 1)
        {
            EventCenter.Ins.BroadCast<int>((int)CTTEventId.MultipleKillAchievement, normalMonsterDeadCount);
        }
    }

    /// <summary>
    /// Both sides' caches are rebuilt every frame before the wood-aim check.
    /// </summary>
    void Update()
    {
        updateAgent();
        updateOpponentAgent();

        UpdateWoodAim();
    }


    /// <summary>
    /// Runs only in endless mode. For each of the five player-side lines that holds agents, it
    /// looks at grid columns 2 and 3 in that row for an active tower with attributeId 109 and
    /// IsWoodCharge set. If no such tower is found, StopWoodAimEffect is called on every agent of
    /// the line.
    /// </summary>
    private void UpdateWoodAim()
    {
        if(!EndlessLevelManager.instanceExists)
        {
            return;
        }

        WaveLineAgentInsMgr[] waveList = GetWaveLineList();
        for(int i = 0; i < 5; i ++)
        {
            List<Agent> agentList = waveList[i].listAgent;
            bool woodTowerFound = false;
            Tower tower = null;
            if(agentList.Count != 0)
            {
                for(int j = 2; j <= 3; j ++)
                {
                    tower = EndlessGameUI.instance.FindTowerWithGridIdx(i, j);
                    if(tower != null && tower.gameObject.activeInHierarchy && tower.attributeId == 109 && tower.IsWoodCharge)
                    {
                        woodTowerFound = true;
                        break;
                    }
                }

                if(!woodTowerFound)
                {
                    for(int j = 0; j < agentList.Count; ++ j)
                    {
                        agentList[j].StopWoodAimEffect();
                    }
                }          
            }         
        }
    }

    /// <summary>
    /// Works on the exploding agent's own line and side. It returns 0 when that line holds at most
    /// one MonsterAgent, for example only the exploder itself. Otherwise every other agent closer
    /// than 12 units in the XZ plane takes the flat damage, and the method returns how many of the
    /// hit agents report isDead afterwards.
    /// </summary>
    public int StartExplodeAttack( Agent ag, float damage )
    {
        WaveLineAgentInsMgr waveLineIns;
        if ( !ag.opponentAgent )
        {
            waveLineIns = agentWaveLineArray[ag.waveLineID];
        } else
        {
            waveLineIns = oppoAgentWaveLineArray[ag.waveLineID];
        }

        if ( waveLineIns.getAgentInsNum() <= 1 )
        {
            return 0;
        }

        List<Agent> agentList = waveLineIns.listAgent;
        Vector3 explodePos = ag.transform.position;
        int killCount = 0;
        for ( int i = agentList.Count - 1; i >= 0; i-- )
        {
            Agent tarAg = agentList[i];
            if ( tarAg == ag ) continue;

            // Bubble bombs on the line are notified whatever their distance, because this check
            // comes before the range test.
            if(tarAg.AgentType == SpawnAgentType.BubbleBomb)
            {
                EventCenter.Ins.BroadCast<int>( (int)CTTEventId.BubbleBombExplodeHit, (tarAg as BubbleBombAgent).Id );
                continue;
            }   

            Vector3 agpos = tarAg.transform.position;
            explodePos.y = 0;
            agpos.y = 0;


            if ( Vector3.Distance( explodePos, agpos ) < 12f )
            {
                tarAg.TakeDamage( damage, agpos, null );
                
                if ( !tarAg.opponentAgent )
                {
                    if ( GameUI.instanceExists )
                    {
                        GameUI.instance.generateBloodText( agpos, damage );
                    } else if ( EndlessGameUI.instanceExists )
                    {
                        EndlessGameUI.instance.generateBloodText( agpos, damage );
                    }
                }

                if ( tarAg.isDead )
                {
                    ++killCount;
                }
            }
        }

        return killCount;
    }

    /// <summary>
    /// Finds chainStart in its side's flat list and takes up to three entries after it in list
    /// order, which after Update is distance order. Each taken entry that has no LightBoltEffect
    /// yet gets one, linked to the entry just before it, and joins the chain. Example: list A, B,
    /// C, D, E with start B: C links to B, D to C, E to D.
    /// </summary>
    public void StartChainAttack( Agent chainStart, IAlignmentProvider alignment, float chainAttackHurt)
    {
        List<Agent> tmpAgentInsList = null;
        if ( chainStart.opponentAgent )
        {
            tmpAgentInsList = oppoAgentInsList;
        } else
        {
            tmpAgentInsList = agentInsList;
        }

        int nAgentCnt = tmpAgentInsList.Count;

        List<Agent> chainAgentList = new List<Agent>();
        for ( int recIdx = 0; recIdx < nAgentCnt - 1; recIdx++ )
        {
            if ( tmpAgentInsList[recIdx] != chainStart ) continue;

            int nChainAgentCnt = 0;
            for ( int index = recIdx + 1; index < nAgentCnt; index++ )
            {
                if ( tmpAgentInsList[index].GetComponent<LightBoltEffect>() == null )
                {
                    tmpAgentInsList[index].gameObject.AddComponent<LightBoltEffect>().Initialize(2f, lightBoltFx, lightHitFx, tmpAgentInsList[index], tmpAgentInsList[index - 1]);
                    chainAgentList.Add( tmpAgentInsList[index] );
                }
                // The counter rises even when an entry already has the effect, so such agents
                // still use up one of the three chain slots.
                nChainAgentCnt++;
                if(nChainAgentCnt >= 3)
                {
                    break;
                }
            }
        }

        // Only MonsterAgent chain members are damaged. Damage text is shown only when liveID is
        // unchanged by TakeDamage and the agent is not an opponent.
        foreach ( var ag in chainAgentList )
        {
            if(ag.AgentType == SpawnAgentType.MonsterAgent)
            {
                int oldLiveId = ag.liveID;
                ag.TakeDamage( chainAttackHurt, ag.position, alignment );
                if ( ag.liveID == oldLiveId && !ag.opponentAgent )
                {
                    if ( GameUI.instanceExists )
                    {
                        GameUI.instance.generateBloodText( ag.position, chainAttackHurt );
                    } else if ( EndlessGameUI.instanceExists )
                    {
                        EndlessGameUI.instance.generateBloodText( ag.position, chainAttackHurt );
                    }
                }
            }

        }

        chainAgentList.Clear();
    }

    /// <summary>
    /// waveLineID is used directly as the 0-based slot, 0 to 4.
    /// </summary>
    protected void addWaveLineAgent( Agent ag )
    {
        if ( ag.opponentAgent )
        {
            oppoAgentWaveLineArray[ag.waveLineID].addAgentIns( ag );
        } else
        {
            agentWaveLineArray[ag.waveLineID].addAgentIns( ag );
        }
    }

    protected void delWaveLineAgent( Agent ag )
    {
        if ( ag.opponentAgent )
        {
            oppoAgentWaveLineArray[ag.waveLineID].delAgentIns( ag );
        } else
        {
            agentWaveLineArray[ag.waveLineID].delAgentIns( ag );
        }
    }


    /// <summary>
    /// Adds the agent to its line bucket and to the end of its side's flat list, where it stays
    /// until the next per-frame sort.
    /// </summary>
    public void addAgent( Agent ag )
    {
        addWaveLineAgent( ag );

        if(!ag.opponentAgent)
        {
            agentInsList.Add( ag );
        }else
        {
            oppoAgentInsList.Add( ag );
        }
    }

    /// <summary>
    /// The same speed scale goes to every agent of both sides.
    /// </summary>
    public void ScaleAgentSpeed(float fscale)
    {
        for(int i = 0; i < agentInsList.Count; i ++)
        {
            agentInsList[i].SetMoveSpeedScale( fscale );
        }

        for ( int i = 0; i < oppoAgentInsList.Count; i ++ )
        {
            oppoAgentInsList[i].SetMoveSpeedScale( fscale );
        }
    }

    /// <summary>
    /// Takes the agent out of its bucket, its flat list and its max-HP list, and clears the max-HP
    /// cache if it pointed at this agent. The min-distance cache and in-range list are left as they
    /// are until the next Update rebuilds them.
    /// </summary>
    public void removeAgent( Agent ag )
    {
        delWaveLineAgent( ag );

        if (!ag.opponentAgent)
        {
            agentInsList.Remove(ag);
            agentListMaxHp.Remove( ag );
            if ( agentMaxHp == ag )
            {
                agentMaxHp = null;
            }

        }else
        {
            oppoAgentInsList.Remove(ag);
            oppoAgentListMaxHp.Remove( ag );
            if ( oppoAgentMaxHp == ag )
            {
                oppoAgentMaxHp = null;
            }
        }
    }

    public Agent getMostFrontAgent()
    {
        return null;
    }

    public Agent getMostHealthAgent()
    {
        return null;
    }
}
