using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EnergyUICtl : MonoBehaviour
{
    public Image energyScaleMask;
    public GameObject energyEffPrefab;

    //max:10
    protected int currentProgress;

    protected Vector3 vec3EffectPlay;

    // Use this for initialization
    void Start()
    {
        currentProgress = 0;
    }

    public void SetEffectPlayPos(Vector3 vec)
    {
        vec3EffectPlay.x = vec.x;
        vec3EffectPlay.y = vec.y;
        vec3EffectPlay.z = vec.z;
    }

    public int GetCtlProgress()
    {
        return currentProgress;
    }

    public void SetCtlProcess(int pro)
    {
        // Progress runs from 0 to 10. A full value of 10 wraps to an empty bar, set instantly
        // after any running tween is completed, so a repeated value still leaves the bar at it.
        if (pro == 10)
        {
            pro = 0;
        }
        energyScaleMask.rectTransform.DOKill(true);
        SetEnergyProgress(pro, false);
    }

    public void SetEnergyProgress(int pro, bool ani = true)
    {
        // This skips setting the same value. currentProgress changes at once even while the 0.3 s
        // tween is still running.
        if (pro == currentProgress)
        {
            return;
        }
        if (ani)
        {
            energyScaleMask.rectTransform.DOScaleY((float)pro / 10, 0.3f);
        }
        else
        {
            energyScaleMask.rectTransform.DOScaleY((float)pro / 10, 0);
        }
        currentProgress = pro;
    }

    public void SetEnergyProcessFloat(float fpro)
    {
        // Example: 7.6 scales the mask to 0.76 but stores progress 7.
        energyScaleMask.rectTransform.DOScaleY(fpro / 10, 0);
        currentProgress = (int)Mathf.Floor(fpro);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
