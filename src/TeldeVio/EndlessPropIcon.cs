/*
 * Sets a prop icon's background and sprite. A new sprite is sized to its native size and scaled up
 * from zero to full size over 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;
using DG.Tweening;

namespace TeldeVio
{
    public class EndlessPropIcon : MonoBehaviour
    {
        public Image Bg;
        public Image Icon;

        public void SetIcon(Sprite sp)
        {
            Icon.sprite = sp;
            Icon.SetNativeSize();
            Icon.transform.localScale = Vector3.zero;
            Icon.transform.DOScale(Vector3.one, 0.1f);
        }

        public void SetBg(Sprite sp)
        {
            Bg.sprite = sp;
        }
    }
}
