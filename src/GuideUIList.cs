/*
 * Serializable holder for a single GameObject reference set through its constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class GuideUIList
{
    public GameObject go;

    public GuideUIList(GameObject go)
    {
        this.go = go;
    }
}
