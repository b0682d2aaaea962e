/*
 * Each pick of this buff broadcasts SkillLevelUp once, with no data attached.
 */
using Core.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    /// <summary>
    /// 雷塔技能升级
    /// </summary>
    public class SkillLevelUp: EndlessBuff
    {
        public override void Handle()
        {
            EventCenter.Ins.BroadCast(EventDefine.SkillLevelUp);
        }
    }
}
