/*
 * Shows or hides this mask object together with its optional transparency image. The image is
 * skipped when it is not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utilities;

namespace TeldeVio
{
    public class EndlessMaskUI : Singleton<EndlessMaskUI>
    {
        public Image TransparencyMask;

        public void Show()
        {
            gameObject.SetActive(true);
            if (TransparencyMask != null)
            {
                TransparencyMask.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            if (TransparencyMask != null)
            {
                TransparencyMask.gameObject.SetActive(false);
            }
        }
    }
}
