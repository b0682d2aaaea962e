/*
 * Toggles game speed between 1x and 2x on a button click by setting Time.timeScale. It swaps the
 * icon to SpriteList[Speed - 1], so the list needs sprites at indices 0 and 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TeldeVio
{
    public class EndlessSwitchSpeed : MonoBehaviour
    {
        public int Speed { get; private set; } = 1;
        public Image Icon;
        public List<Sprite> SpriteList;

        void Start()
        {
            Icon.sprite = SpriteList[Speed - 1];
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        public void OnClick()
        {
            AudioSourceManager.Ins.Play(AudioEnum.UI);
            SwitchSpeed();
        }
        void SwitchSpeed()
        {
            Speed = Speed == 1 ? 2 : 1;
            Time.timeScale = Speed;
            Icon.sprite = SpriteList[Speed - 1];
        }
    }
}
