/*
 * Displays one dropped reward and forwards clicks on it. Start subscribes EndlessDropManager's
 * OnClickDrop to ClickDropEvent, so OnClick passes this object's DropData to the manager. SetIcon
 * picks the sprite from the reward and pops it in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using TowerDefense.Level;
using DG.Tweening;


namespace TeldeVio
{
    public class EndlessDropReward : MonoBehaviour
    {
        private string path = "UI/Props/";

        public ParticleSystem LightParticle;

        public float AutoPickupTime { get; set; } = 5.0f;

        public Image Icon;

        public EndlessDrop DropData;

        private bool isBox;

        private GameObject propBtn;
        public GameObject drapIcon;

        #region 点击掉落物事件

        public event Action<EndlessDrop> ClickDropEvent;

        #endregion

        
        private void Start()
        {
            ClickDropEvent += EndlessDropManager.instance.OnClickDrop;

            propBtn = GameObject.Find("BottomUI/PropsObtained/PropButton");
        }

        public void OnClick()
        {
            ClickDropEvent?.Invoke(DropData);
        }

        /// <summary>
        /// 设置道具对应的图片
        /// </summary>
        public void SetIcon()
        {
            string fullPath = "";
            Vector3 scale = Icon.rectTransform.localScale;
            // Reward id 0 loads a sprite named by type alone, such as UI/Props/3, and counts as a
            // box. Any other id loads type_id, such as UI/Props/3_7, at 1.5 times the scale.
            if (DropData.Reward.id == 0)
            {
                fullPath = string.Format("{0}{1}", path, (int)DropData.Reward.type);
                isBox = true;
            }
            else
            {
                fullPath = string.Format("{0}{1}_{2}", path, (int)DropData.Reward.type, DropData.Reward.id);
                scale *= 1.5f;
                isBox = false;
            }

            Icon.sprite = Resources.Load<Sprite>(fullPath);
            Icon.SetNativeSize();

            // The icon starts at half its final scale and grows to full size over 0.5 seconds.
            Icon.rectTransform.localScale = scale * 0.5f;

            Icon.rectTransform.DOScale(scale, 0.5f);
        }

        public void PlayParticle()
        {
            LightParticle.Play();
        }
    }
}
