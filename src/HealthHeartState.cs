/*
 * Tracks the life hearts shown for the player and the opponent. Start marks every heart alive, and
 * each killHeart call breaks the first heart still alive on the chosen side. The state arrays are
 * created in Start, so killHeart must not run before it.
 */
using Core.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealthHeartState : Core.Utilities.Singleton<HealthHeartState>
{
    public List<Image> selfHeartList;
    public List<Image> oppoHeartList;
    public Sprite heartBreakImg;
    protected bool[] selfHeartState;
    protected bool[] oppoHeartState;
    // Start is called before the first frame update
    void Start()
    {
        // Each state array matches its image list's length, so index i in a state array refers to
        // image i.
        selfHeartState = new bool[selfHeartList.Count];
        oppoHeartState = new bool[oppoHeartList.Count];

        for (int i = 0; i < selfHeartList.Count; i++)
        {
            selfHeartState[i] = true;
        }
        for (int i = 0; i < oppoHeartList.Count; i++)
        {
            oppoHeartState[i] = true;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Scans from index 0 and breaks only the first alive heart, so hearts are lost in list order.
    /// Once all are broken, further calls change nothing. With heartBreakImg set, a broken heart
    /// stays visible with that sprite; otherwise its object is hidden.
    /// </summary>
    public void killHeart(bool opponent)
    {
        if (opponent)
        {
            for (int i = 0; i < oppoHeartState.Length; i++)
            {
                if (oppoHeartState[i])
                {
                    if (heartBreakImg)
                    {
                        oppoHeartList[i].sprite = heartBreakImg;
                    }
                    else
                    {
                        oppoHeartList[i].gameObject.SetActive(false);
                    }

                    oppoHeartState[i] = false;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < selfHeartState.Length; i++)
            {
                if (selfHeartState[i])
                {
                    if (heartBreakImg)
                    {
                        selfHeartList[i].sprite = heartBreakImg;
                    }
                    else
                    {
                        selfHeartList[i].gameObject.SetActive(false);
                    }

                    selfHeartState[i] = false;
                    break;
                }
            }
        }
    }
}
