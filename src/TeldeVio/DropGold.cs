/*
 * Shows a dropped reward amount as text, e.g. 25 becomes +25.
 */
using TMPro;
using UnityEngine;

namespace TeldeVio
{
    /// <summary>
    /// 奖励金币掉落组件
    /// </summary>
    public class DropGold : MonoBehaviour
    {
        public TextMeshProUGUI GoldText;

        public void SetDrop(int drop)
        {
            // Does nothing if no text component is assigned.
            if(GoldText == null)
            {
                return;
            }

            GoldText.text = $"+{drop}";
        }
    }
}
