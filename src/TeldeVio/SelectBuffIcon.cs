/*
 * One selectable buff card. Setters load the icon and quality sprites by id and set the name,
 * effect text and rarity colour, and a click raises OnSelectBuffCompleted with this card's Index.
 * When selected, SetState shows the border, scales to 1 and plays the particles; otherwise it
 * scales to 0.87 with the particles stopped and hidden. Reset snaps to the unselected look without
 * a tween.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace TeldeVio
{
    public class SelectBuffIcon : MonoBehaviour
    {
        public Image Icon;
        public Image BorderImage;
        public Image QualityImage;

        public Text Name;
        public Text Effect;

        public int Index;

        public event Action<int> OnSelectBuffCompleted;

        public bool IsSelected { get; set; } = false;

        public ParticleSystem myPS;
        private GameObject psParent;

        void Start()
        {
            // The particle parent is taken from myPS; SetState then shows or hides it.
            if(psParent == null && myPS != null)
            {
                psParent = myPS.transform.parent.gameObject;
            }
        }

        public void OnClick()
        {
            AudioSourceManager.Ins.Play(AudioEnum.ChooseBuff);
            if (OnSelectBuffCompleted != null)
                OnSelectBuffCompleted(Index);
        }
        private string iconPath = "UI/Endless/BuffIcon/";
        private string qualityPath = "UI/Endless/BuffQuality/";
        public void SetIcon(int resId)
        {
            // For resId 12 this loads "UI/Endless/BuffIcon/12"; the cast yields null if no Sprite
            // is found there.
            Icon.sprite = Resources.Load($"{iconPath}{resId}", typeof(Sprite)) as Sprite;
        }

        public void SetQuality(int quality)
        {
            QualityImage.sprite = Resources.Load($"{qualityPath}{quality}", typeof(Sprite)) as Sprite;
        }
        public void SetName(string buffName)
        {
            Name.text = buffName;
        }
        public void SetEffect(string effect)
        {
            Effect.text = effect;
        }
        public void SetRare(int rare)
        {
            Name.color = EndlessBuffData.GetColorByRare(rare);
        }

        public void SetState(bool selected)
        {
            // Repeat calls with the same state do nothing, so tweens and particles are not
            // restarted.
            if (selected == IsSelected)
                return;

            IsSelected = selected;
            BorderImage.gameObject.SetActive(selected);
            if (selected)
            {
                DOTween.To(() => { return transform.localScale; }, (v) => { transform.localScale = v; }, new Vector3(1, 1, 1), 0.15f);
                if (!psParent.activeSelf)
                {
                    psParent.SetActive(true);
                }
                myPS?.Play();
            }
            else
            {
                DOTween.To(() => { return transform.localScale; }, (v) => { transform.localScale = v; }, new Vector3(0.87f, 0.87f, 0.87f), 0.15f);
                myPS?.Stop();
                if (psParent.activeSelf)
                {
                    psParent.SetActive(false);
                }
            }
        }

        public void Reset()
        {
            // Only the flag, border and scale are reset, and particles are left as they are. A
            // later SetState(false) returns early because IsSelected is already false.
            IsSelected = false;
            BorderImage.gameObject.SetActive(false);
            transform.localScale = new Vector3(0.87f, 0.87f, 0.87f);
        }
    }
}
