/*
 * Runs the pick-one-of-three buff screen. Icons report clicks through OnClick, which tracks one
 * selected index and toggles the icon highlights. The select button hides the screen and raises
 * BuffSelectCompleted with that index. Enabling the screen clears the selection and icon state,
 * and disabling it destroys the particle effect. Callers fill the cards with Refresh and open the
 * screen with ShowBuffUI, which also shows the shared mask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;

namespace TeldeVio
{
    public class EndlessBuffSelect : Singleton<EndlessBuffSelect>
    {
        public List<SelectBuffIcon> IconList;

        public Button SelectBtn;

        /// <summary>
        /// 引擎中隐藏的粒子特效
        /// </summary>
        public GameObject EffectPrefabObject;

        /// <summary>
        /// Created on the first PlayEffect call and reused after that; destroyed in OnDisable.
        /// </summary>
        private GameObject effectObj;
        public event Action<int> BuffSelectCompleted;

        /// <summary>
        /// A value of -1 means no card is selected, and the select button ignores clicks while it
        /// holds.
        /// </summary>
        private int SelectedIndex = -1;

        /// <summary>
        /// 卡牌1、2、3的粒子特效位置
        /// </summary>
        private Vector3[] effectPosArr = new Vector3[] { new Vector3(-21.6f, 0, 6.6f), new Vector3(0, 0, 6.6f), new Vector3(21.6f, 0, 6.6f) };


        private void Start()
        {
            for (int i = 0; i < IconList.Count; i++)
            {
                IconList[i].OnSelectBuffCompleted += OnClick;
            }

            SelectBtn.onClick.AddListener(OnClickSelectBtn);
        }

        private void OnEnable()
        {
            SelectedIndex = -1;
            for (int i = 0; i < IconList.Count; i ++)
            {
                IconList[i].Reset();
            }

            AudioSourceManager.Ins?.Play(AudioEnum.BuffAppear);
        }

        private void OnDisable()
        {
            if (effectObj != null)
            {
                Destroy(effectObj);
            }
        }

        public void OnClick(int index)
        {
            // Clicking the card that is already selected changes nothing.
            if (index == SelectedIndex)
            {
                return;
            }

            // Only the previously selected card is unhighlighted, so at most one card shows as
            // selected.
            if (SelectedIndex != -1)
            {
                IconList[SelectedIndex].SetState(false);
            }
            SelectedIndex = index;
            IconList[index].SetState(true);
        }

        private void PlayEffect()
        {
            if (effectObj == null)
            {
                effectObj = Instantiate(EffectPrefabObject);
                // The effect is parented under the scene object named ParticleSystemObject, and
                // its local position is then taken from effectPosArr.
                GameObject parent = GameObject.Find("ParticleSystemObject");
                effectObj.transform.SetParent(parent.transform, false);
                effectObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            }

            effectObj.transform.localPosition = effectPosArr[SelectedIndex];
            effectObj.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
        }

        private void StopEffect()
        {
            if (effectObj != null)
            {
                ParticleSystem ps = effectObj.transform.GetChild(0).GetComponent<ParticleSystem>();
                // Clear also removes particles already emitted, so none linger after the screen
                // hides.
                ps.Stop();
                ps.Clear();
            }
        }

        public void OnClickSelectBtn()
        {
            if (SelectedIndex == -1)
            {
                return;
            }
            // The index is read before the screen is hidden and passed to listeners afterwards, so
            // they run with the screen closed.
            int index = SelectedIndex;

            AudioSourceManager.Ins.Play(AudioEnum.UI);

            HideBuffUI();

            BuffSelectCompleted?.Invoke(index);
        }

        public void ShowBuffUI()
        {
            EndlessMaskUI.instance.Show();
            gameObject.SetActive(true);
        }

        public void HideBuffUI()
        {
            EndlessMaskUI.instance.Hide();
            StopEffect();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 刷新被选项的显示
        /// </summary>
        /// <param name="list"></param>
        public void Refresh(List<EndlessBuffConfig> list)
        {
            // Reads list[i] for each icon, so list must hold at least as many entries as IconList.
            for (int i = 0; i < IconList.Count; i++)
            {
                IconList[i].SetIcon(list[i].Config.image);
                IconList[i].SetQuality(list[i].Config.rare);
                IconList[i].SetName(list[i].Config.name);
                IconList[i].SetEffect(list[i].Config.brief);
                IconList[i].SetRare(list[i].Config.rare);
            }
        }
    }
}
