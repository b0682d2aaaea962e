using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Types a line into its Text one character at a time (charInterval seconds each, in real time)
/// and calls back when the whole line shows; ShowWordImmediately shows the rest at once.
/// </summary>
public class CharForeach : MonoBehaviour
{
    public Text text;
    public float charInterval = 0.05f;

    private string m_Word = "";
    private float m_Elapsed;
    private bool m_Showing;
    private Action m_OnShown;

    private void Awake()
    {
        if (text == null)
        {
            text = GetComponentInChildren<Text>();
        }
    }

    public void StartShowWord(string str, Action cb)
    {
        m_Word = str;
        m_Elapsed = 0;
        m_OnShown = cb;
        m_Showing = true;
        text.text = "";
    }

    public void ShowWordImmediately()
    {
        if (m_Showing)
        {
            text.text = m_Word;
            Shown();
        }
    }

    private void Update()
    {
        if (!m_Showing)
        {
            return;
        }
        m_Elapsed += Time.unscaledDeltaTime;
        int count = Mathf.Min(m_Word.Length, (int)(m_Elapsed / charInterval));
        text.text = m_Word.Substring(0, count);
        if (count >= m_Word.Length)
        {
            Shown();
        }
    }

    private void Shown()
    {
        m_Showing = false;
        Action onShown = m_OnShown;
        m_OnShown = null;
        if (onShown != null)
        {
            onShown();
        }
    }
}
