/*
 * Animates a "LOADING" label, adding a dot every half second, and starts the asynchronous load of
 * GameConfig.NextSceneName on the first tick. bLoadScene makes sure the load coroutine starts only
 * once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using TeldeVio;
using TowerDefense.Towers;
using Core.Utilities;
using TMPro;

public class LoadingScene : MonoBehaviour
{
    public TextMeshProUGUI loadingTxt;
    private AsyncOperation loadOperation;

    protected float curTime;
    protected float totalTime;
    protected static float UPDATE_TIME = 0.5f;

    protected string dynamicTxt = "";
    protected bool bLoadScene;
    // Start is called before the first frame update
    void Start()
    {
        loadingTxt.text = "LOADING";
        curTime = UPDATE_TIME;
    }

    private IEnumerator LoadScene()
    {
        loadOperation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(GameConfig.NextSceneName);
        //异步加载场景完成后默认会自动跳转到新场景中
        loadOperation.allowSceneActivation = true;


        yield return null;
    }
    // Update is called once per frame
    void Update()
    {
        curTime -= Time.deltaTime;
        if (curTime <= 0.0f)
        {
            totalTime += 0.8f;
            // The overshoot is carried into the next interval instead of being reset. A frame that
            // ends 0.1 s late leaves the next tick 0.4 s away, which keeps ticks on a 0.5 s
            // rhythm.
            curTime = UPDATE_TIME + curTime;
            dynamicTxt += ".";
            // The dots grow to six and the seventh tick clears them, so the label cycles through
            // no dots and then one to six.
            if (dynamicTxt.Length > 6)
            {
                dynamicTxt = "";
            }
            loadingTxt.text = "LOADING" + dynamicTxt;

            // The first tick already has one dot, so the load starts about 0.5 s after Start.
            if (dynamicTxt.Length >= 1 && !bLoadScene)
            {
                bLoadScene = true;
                // Starting by name works because LoadScene is an IEnumerator method on this
                // MonoBehaviour.
                StartCoroutine("LoadScene");
            }
        }
    }
}
