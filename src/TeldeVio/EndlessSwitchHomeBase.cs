/*
 * Points the first linked node of this object's FixedNodeSelector at one of two home-base nodes.
 */
using UnityEngine;
using TeldeVio;
using Core.Utilities;
using DG.Tweening;
using TowerDefense.Nodes;

namespace TeldeVio
{
    public class EndlessSwitchHomeBase : MonoBehaviour
    {
        // 固定寻路组件
        private FixedNodeSelector selector;
        // homeBase位置数量
        int homeBaseNum { get; set; } = 5;
        // 所有homeBase
        public Node[] AllHomeBase;

        // Use this for initialization
        void Start()
        {
            // selector is set only here, so both methods need Start to have run.
            selector = GetComponent<FixedNodeSelector>();
        }
        
        // 重置homeBase
        public void ResetHomeBase()
        {
            selector.linkedNodes[0] = AllHomeBase[0];
        }        
        
        // 切换homeBase,返回切换后的node节点
        public Node SwitchHomeBase()
        {
            // Always switches to AllHomeBase[1] and returns it; ResetHomeBase goes back to
            // AllHomeBase[0].
            selector.linkedNodes[0] = AllHomeBase[1];
            return selector.linkedNodes[0];
        }

    }
}
