/*
 * Counts frames over windows of just over half a second and turns each window into a whole-number
 * frame rate. The rate is shown in fpsText when one is assigned, or else as an immediate-mode
 * label that the P key toggles between visible and fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;
public class FPSDisplay : MonoBehaviour
{
    public Text fpsText;      //fpsを表示するText
    private const float calcRate = 0.5f;	//fpsを計算するレート
    private int frameCount;		//フレーム数のカウント
    private float rateDuration;	//レート計算を始めてからの経過時間
    private int fps;				//算出したfps

    protected bool fpsDisplay = false;

    void Start()
    {
        frameCount = 0;
        rateDuration = 0;
        fps = 0;
    }

    void Update()
    {
        frameCount++;
        rateDuration += Time.deltaTime;
        if (rateDuration > calcRate)
        {
            // For example, 31 frames over 0.51 s gives 60.78, which truncates to 60; both counters
            // then restart.
            fps = (int)(frameCount / rateDuration);
            frameCount = 0;
            rateDuration = 0;
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            fpsDisplay = !fpsDisplay;
        }
    }

    void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.normal.background = null;    //スタイルの背景を null
        style.fontSize = 30;    //文字サイズ
        if (fpsDisplay)
        {
            style.normal.textColor = new Color(1, 1, 1, 1);
        }
        else
        {
            style.normal.textColor = new Color(1, 1, 1, 0);
        }

        string str = "";

        str = str + "FPS：" + fps.ToString() + "\n";

        // An assigned Text always takes precedence and is updated on every GUI call whatever
        // fpsDisplay is, so P affects only the fallback label.
        if (fpsText)
        {
            fpsText.text = str;
        }
        else
        {
            GUI.Label(new Rect(20, 20, 300, 200), str, style);
        }
    }

    float ByteToM(long byteCount)
    {
        // 1024 * 1024（1048576）バイトで割る
        return byteCount / 1048576.0f;
    }
}
