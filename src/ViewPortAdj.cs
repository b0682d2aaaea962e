/*
 * Singleton on a camera object that caches its own camera and the camera of the object named
 * BackCamera, shakes both together, and sets the frame-rate target to 60 every frame.
 */
using DG.Tweening;
using Core.Utilities;
using UnityEngine;

public class ViewPortAdj : Singleton<ViewPortAdj>
{

    public bool bAdjViewPort = false;

    public Camera cachedCamera
    {
        get;
        private set;
    }

    public Camera backGroundCamera
    {
        get;
        private set;
    }
    public void DOShakePosition()
    {
        // Both cameras get identical shake settings so the foreground and background stay aligned
        // while shaking.
        cachedCamera.DOShakePosition(0.25f, 1.5f, 4, 90, true);
        backGroundCamera.DOShakePosition(0.25f, 1.5f, 4, 90, true);
    }

    public void adjViewportRect()
    {
    }

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();

        cachedCamera = GetComponent<Camera>();
        // Awake throws if no active object named BackCamera exists.
        backGroundCamera = GameObject.Find("BackCamera").GetComponent<Camera>();
    }

    void Start()
    {
        adjViewportRect();
    }

    void Update()
    {
        adjViewportRect();

        Application.targetFrameRate = 60;
    }
}
