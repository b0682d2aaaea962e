using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using TeldeVio;

public class GuidePanel : MonoBehaviour
{
    /// <summary>
    /// Added to the target's scaled size, so the rim is 30 units wider and 30 units taller than the
    /// thing it marks.
    /// </summary>
    private Vector2 rimOffset = new Vector2(30,30);
    /// <summary>
    /// Fixed position used for the rim and the mask when the target is named "FireSkillBtn", in
    /// place of that button's own anchoredPosition.
    /// </summary>
    private Vector2 skillBtnPos = new Vector2(459,280);
    private GameObject tipsUI;
    private CharForeach charForeach;
    private GuideCtrl m_Ctrl;
    /// <summary>
    /// 引导遮罩预制体
    /// </summary>
    private RectGuidance maskObj;
    /// <summary>
    /// 红色光圈
    /// </summary>
    private RectTransform image_Rim_Rect;
    /// <summary>
    /// 星星
    /// </summary>
    private GameObject smallStarFx;
    /// <summary>
    /// 大星星
    /// </summary>
    private GameObject bigStarFx;
    /// <summary>
    /// 提示框
    /// </summary>
    private RectTransform image_Tip_Rect;
    /// <summary>
    /// 提示文字
    /// </summary>
    private Text text_Tip;
    /// <summary>
    /// 技能释放引导的提示背景框
    /// </summary>
    private Image image_SkillRim;
    /// <summary>
    /// 背景透明父物体
    /// </summary>
    private Image tmpMask;
    /// <summary>
    /// Shown together with tmpMask only during the first phase of Step3, and hidden again in Step4.
    /// </summary>
    private GameObject offectBackground;
    /// <summary>
    /// 可拖动的宝石父物体
    /// </summary>
    private ImageFire1 fire1;
    /// <summary>
    /// 宝石等级1中包含的子粒子
    /// </summary>
    private ParticleSystem fire1PS1;
    /// <summary>
    /// 宝石等级1中包含的子粒子
    /// </summary>
    private ParticleSystem fire1PS2;
    /// <summary>
    /// 目标宝石父物体
    /// </summary>
    private ImageFire2 fire2;
    /// <summary>
    /// 宝石等级1中包含的子粒子
    /// </summary>
    private ParticleSystem fire2PS1;
    /// <summary>
    /// 宝石等级1中包含的子粒子
    /// </summary>
    private ParticleSystem fire2PS2;
    /// <summary>
    /// 生成的木头塔父物体
    /// </summary>
    private ImageWater wood1;
    /// <summary>
    /// 木头塔子粒子
    /// </summary>
    private ParticleSystem woodPS1;
    /// <summary>
    /// 木头塔子粒子
    /// </summary>
    private ParticleSystem woodPS2;
    /// <summary>
    /// 技能栏父物体
    /// </summary>
    private ImageSkill skill;
    /// <summary>
    /// 可拖动到
    /// </summary>
    private ImageTowerPos towerPos;
    /// <summary>
    /// 可拖动到的拖动目标
    /// </summary>
    private ImageTowerPos2 towerPos2;
    /// <summary>
    /// 购买宝石按钮
    /// </summary>
    private GameObject towerBuyBtn;
    /// <summary>
    /// 生成宝石按钮的世界坐标
    /// </summary>
    private Vector2 towerBuyBtnPos;
    /// <summary>
    /// 大的透明遮罩
    /// </summary>
    private Image backgroundImg;
    /// <summary>
    /// 拖动提示箭头
    /// </summary>
    private RectTransform dragHandImg;
    /// <summary>
    /// 技能释放按钮
    /// </summary>
    private Button skillBtn;
    /// <summary>
    /// 警告提示框
    /// </summary>
    private Image warningImg;
    /// <summary>
    /// 用于遮罩偏移量适配的偏移量
    /// </summary>
    private Vector2 tmpOffect;

    public GuidePanel()
    {
    }

    /// <summary>
    /// 用于第一关的遮罩与箭头的功能单元
    /// </summary>
    public void CleanMask()
    {
        CloseMask();
        SetRimActive(false);
        image_SkillRim.gameObject.SetActive(false);
    }

    void Awake()
    {
        // The panel's own Image stays disabled until Step3 or Step11 turns it on.
        tmpMask = GetComponent<Image>();
        tmpMask.enabled = false;
        offectBackground =transform.Find("OffectImage").gameObject;
        offectBackground.SetActive(false);
        backgroundImg = transform.Find("Button").GetComponent<Image>();
        // These absolute scene paths must match the hierarchy, or GetComponent runs on a null
        // result and Awake throws. The skill button stays non-interactable until Step13.
        skillBtn = GameObject.Find("UICamera/BottomCanvas/Panel/Energy/FireSkillBtn").GetComponent<Button>();
        skillBtn.interactable = false;
        towerBuyBtn= GameObject.Find("UICamera/BottomCanvas/Panel/TowerBuyBtn");
        RectTransform rt = towerBuyBtn.GetComponent<RectTransform>();
        // canvasRect is the panel's grandparent. The buy button's y is made relative to the canvas
        // centre; for example anchoredPosition (0, 80) on a canvas 1920 high gives (0, -880).
        RectTransform canvasRect = transform.parent.parent.GetComponent<RectTransform>();
        float y = rt.anchoredPosition.y - canvasRect.sizeDelta.y * 0.5f;
        towerBuyBtnPos = new Vector2(rt.anchoredPosition.x, y);
        tipsUI = transform.Find("Tips").gameObject;
        // Moving Tips to the last sibling draws it above the other children of the panel.
        tipsUI.transform.SetAsLastSibling();
        charForeach = tipsUI.GetComponent<CharForeach>();
        m_Ctrl = transform.GetComponent<GuideCtrl>();
        // Each click on the full-screen background Button advances the guide through
        // GuideCtrl.OnFinishOneStep.
        transform.Find("Button").GetComponent<Button>().onClick.AddListener(m_Ctrl.OnFinishOneStep);

        GameObject obj = Instantiate(Resources.Load<GameObject>("GuideFile/RectGuidance_Panel"),transform);
        if (obj != null)
        {
            // Sibling index 1 places the mask just above the first child and below the pieces that
            // come after it.
            obj.transform.SetSiblingIndex(1);
            maskObj = obj.GetComponent<RectGuidance>();
            maskObj.gameObject.SetActive(false);
        }
        else
        {
            Debug.LogError("遮罩生成失败了");
        }
        image_Rim_Rect = transform.Find("Image_Rim").GetComponent<RectTransform>();
        smallStarFx = image_Rim_Rect.transform.Find("Particle System Small").gameObject;
        bigStarFx = image_Rim_Rect.transform.Find("Particle System Big").gameObject;

        // targetScale is (8/120) divided by the canvas scale. A canvas scale of 8/120 gives 1, and
        // half that scale gives 2. Each guide piece's anchoredPosition below is multiplied by this
        // value once.
        float unitRatio = 8.0f / 120.0f;
        float scale = canvasRect.localScale.x;
        float targetScale = unitRatio / scale;


        image_Tip_Rect = transform.Find("Image_Tip").GetComponent<RectTransform>();
        text_Tip = image_Tip_Rect.transform.Find("Text").GetComponent<Text>();
        image_SkillRim = transform.Find("Image_SkillRim").GetComponent<Image>();
        image_SkillRim.GetComponent<RectTransform>().anchoredPosition *= targetScale;
        SetRimActive(false);
        image_SkillRim.gameObject.SetActive(false);
        fire1 = transform.Find("Image_Fire1").GetComponent<ImageFire1>();
        fire1.GetComponent<RectTransform>().anchoredPosition *= targetScale;
        fire1PS1 = fire1.transform.Find("Huo/Particle System").GetComponent<ParticleSystem>();
        fire1PS2 = fire1.transform.Find("Huo_02/Particle System").GetComponent<ParticleSystem>();
        fire2 = transform.Find("Image_Fire2").GetComponent<ImageFire2>();
        fire2.GetComponent<RectTransform>().anchoredPosition *= targetScale;
        fire2PS1 = fire2.transform.Find("Huo/Particle System").GetComponent<ParticleSystem>();
        fire2PS2 = fire2.transform.Find("Huo_02/Particle System").GetComponent<ParticleSystem>();
        fire1.gameObject.SetActive(false);
        fire2.gameObject.SetActive(false);
        towerPos = transform.Find("Image_TowerPos").GetComponent<ImageTowerPos>();
        towerPos.GetComponent<RectTransform>().anchoredPosition *= targetScale;
        // Disabled until Step4 enables it. towerPos2 likewise waits for Step9_1.
        towerPos.enabled = false;
        towerPos2 = transform.Find("Image_TowerPos2").GetComponent<ImageTowerPos2>();
        towerPos2.GetComponent<RectTransform>().anchoredPosition *= targetScale;
        towerPos2.enabled = false;
        wood1 = transform.Find("Image_Wood").GetComponent<ImageWater>();
        wood1.GetComponent<RectTransform>().anchoredPosition *= targetScale;
        woodPS1 = wood1.transform.Find("Mu/Particle System").GetComponent<ParticleSystem>();
        woodPS2 = wood1.transform.Find("Mu_02/Particle System").GetComponent<ParticleSystem>();
        wood1.gameObject.SetActive(false);
        skill = transform.Find("Image_Skill").GetComponent<ImageSkill>();
        skill.GetComponent<RectTransform>().anchoredPosition *= targetScale;
        skill.gameObject.SetActive(false);
        dragHandImg = transform.Find("ImageHand").GetComponent<RectTransform>();
        dragHandImg.gameObject.SetActive(false);
        warningImg = transform.Find("Image_Warning").GetComponent<Image>();
        warningImg.gameObject.SetActive(false);

    }

    private void Start()
    {
        // tmpOffect keeps offsetMin.x and half of offsetMin.y; for example (0, 100) becomes (0,
        // 50). It runs after Awake's scaling, so each piece is scaled first and then moved down by
        // that amount. The same value later serves as the mask offset and is subtracted from the
        // fixed rim positions.
        tmpOffect = GetComponent<RectTransform>().offsetMin;
        tmpOffect = new Vector2(tmpOffect.x, tmpOffect.y * 0.5f);
        image_SkillRim.GetComponent<RectTransform>().anchoredPosition -= tmpOffect;
        fire1.GetComponent<RectTransform>().anchoredPosition -= tmpOffect;
        fire2.GetComponent<RectTransform>().anchoredPosition -= tmpOffect;
        towerPos.GetComponent<RectTransform>().anchoredPosition -= tmpOffect;
        towerPos2.GetComponent<RectTransform>().anchoredPosition -= tmpOffect;
        wood1.GetComponent<RectTransform>().anchoredPosition -= tmpOffect;
        skill.GetComponent<RectTransform>().anchoredPosition -= tmpOffect;
    }

    public void SetGuideUI(bool active)
    {
        // Writes only when the state changes, so repeated calls leave things as they are.
        if (backgroundImg.enabled != active)
        {
            backgroundImg.enabled = active;
        }
        if (tipsUI.activeSelf != active)
        {
            tipsUI.SetActive(active);
        }
    }
    /// <summary>
    /// Hands the string and the callback to the CharForeach on the Tips object.
    /// </summary>
    public void StartShowWord(string str, Action cb)
    {
        charForeach.StartShowWord(str, cb);
    }
    public void ShowWordImmediately()
    {
        charForeach.ShowWordImmediately();
    }

    /// <summary>
    /// Phase 0 highlights the buy button and subscribes ac to its clicks. Phase 1 calls
    /// RemoveButtonListener before subscribing ac again. Any other index only updates the tip text.
    /// </summary>
    public void Step1 (string str,int currentIndex, Action ac)
    {
        if (currentIndex == 0)
        {
            // With raycasts off on the background, a tap reaches the buy button instead of
            // advancing the guide.
            backgroundImg.raycastTarget = false;
            SetRimActive(true);
            AddButtonListener(towerBuyBtn, ac);
            Image image = towerBuyBtn.GetComponent<Image>();
            // The Vector2.one offset is ignored here, because InitRectGuidance uses towerBuyBtnPos
            // for a target named TowerBuyBtn.
            InitRectGuidance(image, 159f, 73.5f,Vector2.one);


            SetRimPos(towerBuyBtn,true);
        }
        else if (currentIndex == 1)
        {
            RemoveButtonListener(towerBuyBtn);
            AddButtonListener(towerBuyBtn, ac);
        }
        text_Tip.text = str;
        StartCoroutine(ShowRimTip(str));
    }

    public void Step1_1()
    {
        // The guard keeps a repeat call from restarting the particles. Disabling the ImageFire1
        // component stops Unity's event system from sending it pointer and drag events until Step3
        // enables it again.
        if (!fire1.gameObject.activeSelf)
        {
            fire1.gameObject.SetActive(true);
            fire1.transform.Find("Image_2").gameObject.SetActive(false);
            fire1.enabled = false;
            fire1PS1.Play();
            fire1PS2.Play();
        }
    }
    /// <summary>
    /// Shows the second gem, destroys the buy button's listener component (which drops every
    /// callback added to it), and closes the highlight.
    /// </summary>
    public void Step1_2()
    {
        fire2.gameObject.SetActive(true);
        fire2PS1.Play();
        fire2PS2.Play();
        fire2.enabled = false;
        DestoryButtonListener(towerBuyBtn);
        SetRimActive(false);
        CloseMask();
    }

    public void Step2(int currentIndex)
    {
        // The background catches taps again, so the next tap advances the guide.
        backgroundImg.raycastTarget = true;
    }

    public void Step3(int currentIndex,string str)
    {
        // Phase 0 enables both gems for the merge drag. The hand animates from fire2's start point
        // to fire1. The tip box is hidden after SetRimPos, and because SetRimActive only toggles
        // on a change, it stays hidden while the rim is on.
        if (currentIndex == 0)
        {
            tmpMask.enabled = true;
            offectBackground.SetActive(true);
            SetGuideUI(false);
            SetRimPos(fire2.gameObject, true);
            fire1.enabled = true;
            fire2.enabled = true;
            image_Tip_Rect.gameObject.SetActive(false);
            ShowDragPath(fire2.GetStartP,fire1.GetRect);
            StartCoroutine(ShowRimTip(str));
        }

    }

    public void Step3_2(string str)
    {
        // Moves the rim onto fire1 and leaves everything else as it is.
        SetRimPos(fire1.gameObject, true);
    }


    public void Step4(int currentIndex,string str)
    {
        if (currentIndex == 0)
        {
            tmpMask.enabled = false;
            offectBackground.SetActive(false);
            SetRimActive(true);
            // This is the same object as towerPos. It is looked up again here for its Image.
            Image image = transform.Find("Image_TowerPos").GetComponent<Image>();
            towerPos.enabled = true;
            InitRectGuidance(image, 75, 80,tmpOffect);
            SetRimPos(image.gameObject, true);
            ShowDragPath(fire1.GetStartP, image.rectTransform);
            StartCoroutine(ShowRimTip(str));

        }

    }

    public void Step5(int currentIndex, string str)
    {
        // Only index -1 has an effect: it clears the mask and the rim.
        if (currentIndex == -1)
        {
            CloseMask();
            SetRimActive(false);
        }


    }
    public void Step7(int currentIndex, string str)
    {
        if (currentIndex == 0)
        {
            SetRimActive(true);
            GameObject go = transform.Find("Image_TowerPos2").gameObject;
            Image image = go.GetComponent<Image>();
            // TowerPos2 is highlighted but does not take raycasts yet. Step9 phase 1 turns them
            // back on.
            image.raycastTarget = false;
            InitRectGuidance(image, 75, 80, tmpOffect);
            SetRimPos(go, true);
            StartCoroutine(ShowRimTip(str));
        }


    }

    public void Step8()
    {
        SetGuideUI(true);
        SetRimActive(false);
        CloseMask();
    }

    /// <summary>
    /// Phase 0 repeats Step1's buy-button highlight with the tip hidden. Phase 1 moves the
    /// highlight to TowerPos2, which now takes raycasts, and points the hand from the wood tower to
    /// it.
    /// </summary>
    public void Step9(string str, int currentIndex, Action ac)
    {
        if (currentIndex == 0)
        {
            SetRimActive(true);
            image_Tip_Rect.gameObject.SetActive(false);
            AddButtonListener(towerBuyBtn, ac);
            Image image = towerBuyBtn.GetComponent<Image>();
            InitRectGuidance(image, 159f, 73.5f,Vector2.one);
            SetRimPos(towerBuyBtn, true);
        }
        else if (currentIndex == 1)
        {
            GameObject go = transform.Find("Image_TowerPos2").gameObject;
            Image image = go.GetComponent<Image>();
            image.raycastTarget = true;
            InitRectGuidance(image, 75f, 80f, tmpOffect);
            SetRimPos(go, true);
            ShowDragPath(wood1.GetStartP, image.rectTransform);
        }

    }
    /// <summary>
    /// Shows the wood tower, enables its drop target and removes the buy button's listener
    /// component.
    /// </summary>
    public void Step9_1()
    {
        wood1.gameObject.SetActive(true);
        woodPS1.Play();
        woodPS2.Play();
        towerPos2.enabled = true;
        DestoryButtonListener(towerBuyBtn);
    }

    public void Step10()
    {
        image_SkillRim.gameObject.SetActive(true);
        skill.gameObject.SetActive(true);
    }
    public void Step11(int currentIndex, string str)
    {
        // The mask is kept enabled but made fully transparent, so it blocks input without being
        // seen. The hand shows the drag from the skill icon to the skill frame.
        if (currentIndex == 0)
        {
            tmpMask.enabled = true;
            tmpMask.color = new Color(1,1,1,0);
            SetGuideUI(false);
            SetRimActive(true);
            SetRimPos(skill.gameObject, true);
            image_Tip_Rect.gameObject.SetActive(false);
            ShowDragPath(skill.GetStartP, image_SkillRim.rectTransform);
            InitRectGuidance(image_SkillRim, 79, 265,tmpOffect);
        }
        else if (currentIndex == 1)
        {
            SetRimActive(false);
        }

    }
    public void SkillRelease()
    {
        // Stopping and hiding the hand here lets a later ShowDragPath start a new animation.
        StopShowDragPath(true);
        CloseMask();
        image_SkillRim.gameObject.SetActive(false);
        tmpMask.enabled = false;
        SetRimActive(false);
    }
    public void Step11Drag(int currentIndex)
    {
        if (currentIndex == 0)
        {
            // Raycasts are switched off on both tower slots and the background, and
            // GameConfig.CanDragTower is set. Phase 0 marks the swap from TowerPos2 to TowerPos.
            // Phase 1 moves the mask and rim to TowerPos. Phase 2 clears everything.
            GameConfig.CanDragTower = true;
            towerPos.GetComponent<Image>().raycastTarget = false;
            towerPos2.GetComponent<Image>().raycastTarget = false;
            backgroundImg.raycastTarget = false;
            SetRimActive(true);
            SetGuideUI(false);
            Image image = towerPos2.GetComponent<Image>();
            image.raycastTarget = false;
            InitRectGuidance(image, 75f, 80f, tmpOffect);
            SetRimPos(towerPos2.gameObject, new Vector2(0,30));
            StartCoroutine(ShowRimTip("交换"));
            ShowDragPath(towerPos2.GetComponent<RectTransform>().anchoredPosition,towerPos.GetComponent<RectTransform>());
        }
        else if (currentIndex == 1)
        {
            Image image = towerPos.GetComponent<Image>();
            image.raycastTarget = false;
            InitRectGuidance(image, 75f, 80f, tmpOffect);
            SetRimPos(towerPos.gameObject, new Vector2(0, 10));
            StartCoroutine(ShowRimTip("交换"));
        }
        else if (currentIndex == 2)
        {
            SetRimActive(false);
            StopShowDragPath(true);
            CloseMask();
        }
    }

    public void Step11_End()
    {
        warningImg.color = new Color(1, 1, 1, 0);
        warningImg.gameObject.SetActive(true);
        // Resetting fadeCount lets the blink run in full each time this is called.
        fadeCount = 0;
        SetWarningColor();
    }

    int fadeCount = 0;
    /// <summary>
    /// Each call raises fadeCount and fades to fadeCount % 2 over one second, then calls itself
    /// again. The counts 1, 2, 3 and 4 give alpha 1, 0, 1, 0, which makes two blinks in about four
    /// seconds. The fifth call finds a count of 4, broadcasts storyEnd and hides the image.
    /// </summary>
    private void SetWarningColor()
    {
        if (fadeCount < 4)
        {
            fadeCount++;
            warningImg.DOFade(fadeCount % 2, 1.0f).OnComplete(SetWarningColor);
            CommonDebugHelper.Debug(string.Format("执行了{0}次", fadeCount));
        }
        else
        {
            EventCenter.Ins.BroadCast(TeldeVio.Event.storyEnd);
            warningImg.gameObject.SetActive(false);
        }

    }

    public void Step12()
    {
        SetGuideUI(true);
        backgroundImg.raycastTarget = true;
    }

    public void Step13(string str, Action ac)
    {
        skillBtn.interactable = true;
        //测试用例
        EventCenter.Ins.BroadCast(TeldeVio.Event.eventPanel_ChangeEnergy, 100);
        SetGuideUI(false);
        backgroundImg.raycastTarget = false;
        SetRimActive(true);
        AddButtonListener(skillBtn.gameObject,ac);
        Image image = skillBtn.GetComponent<Image>();
        InitRectGuidance(image, 79, 79, Vector2.one);
        // The offset moves the tip box 15 left and 241 down from its usual place above the rim.
        SetRimPos(skillBtn.gameObject, new Vector2(-15, -241));
        text_Tip.text = str;
        StartCoroutine(ShowRimTip(str));
    }

    public void Step14()
    {
        SetGuideUI(true);
        backgroundImg.raycastTarget = true;
        // Puts back the tap-to-advance background and calls RemoveButtonListener on the skill
        // button.
        RemoveButtonListener(skillBtn.gameObject);
    }


    public void SetRimActive(bool isOn)
    {
        // The tip box follows the rim only when the rim's state actually changes.
        if (image_Rim_Rect.gameObject.activeSelf!= isOn)
        {
            image_Rim_Rect.gameObject.SetActive(isOn);
            image_Tip_Rect.gameObject.SetActive(isOn);
        }
    }
    /// <summary>
    /// 设置红色框的位置
    /// </summary>
    /// <param name="target"></param>
    private void SetRimPos(GameObject target,bool changeTipPos = true)
    {
        SetRimActive(true);
        RectTransform rect = target.GetComponent<RectTransform>();
        // The two scene buttons live outside this panel, so their own anchoredPosition is not
        // used. A fixed position minus tmpOffect is used instead.
        if (target.gameObject.name == "TowerBuyBtn")
        {
            image_Rim_Rect.anchoredPosition = towerBuyBtnPos - tmpOffect;
        }
        else if (target.gameObject.name == "FireSkillBtn")
        {
            image_Rim_Rect.anchoredPosition = skillBtnPos - tmpOffect;
        }
        else
        {
            image_Rim_Rect.anchoredPosition = rect.anchoredPosition;
        }
        image_Rim_Rect.sizeDelta = rect.sizeDelta*rect.localScale + rimOffset;

        if (image_Rim_Rect.sizeDelta.x > 200)
        {
            smallStarFx.SetActive(false);
            bigStarFx.SetActive(true);
        }
        else
        {
            smallStarFx.SetActive(true);
            bigStarFx.SetActive(false);
        }
        if (changeTipPos)
        {
            image_Tip_Rect.anchoredPosition = new Vector2(image_Rim_Rect.anchoredPosition.x,image_Rim_Rect.anchoredPosition.y + 37 + image_Rim_Rect.sizeDelta.y/2);
        }
    }


    /// <summary>
    /// 设置红色框的位置
    /// </summary>
    /// <param name="target"></param>
    private void SetRimPos(GameObject target,Vector2 offect)
    {
        SetRimActive(true);
        RectTransform rect = target.GetComponent<RectTransform>();
        if (target.gameObject.name == "TowerBuyBtn")
        {
            image_Rim_Rect.anchoredPosition = towerBuyBtnPos-tmpOffect;
        }
        else if (target.gameObject.name == "FireSkillBtn")
        {
            image_Rim_Rect.anchoredPosition = skillBtnPos-tmpOffect;
        }
        else
        {
            image_Rim_Rect.anchoredPosition = rect.anchoredPosition;
        }
        image_Rim_Rect.sizeDelta = rect.sizeDelta * rect.localScale + rimOffset;

        if (image_Rim_Rect.sizeDelta.x > 200)
        {
            smallStarFx.SetActive(false);
            bigStarFx.SetActive(true);
        }
        else
        {
            smallStarFx.SetActive(true);
            bigStarFx.SetActive(false);
        }
        image_Tip_Rect.anchoredPosition = new Vector2(image_Rim_Rect.anchoredPosition.x, image_Rim_Rect.anchoredPosition.y + 37 + image_Rim_Rect.sizeDelta.y / 2);
        image_Tip_Rect.anchoredPosition+=offect;
    }

    IEnumerator ShowRimTip(string str)
    {
        text_Tip.text = str;
        // Yielding a plain value waits one frame, which gives the text's RectTransform a frame to
        // resize to the new string before SetTipRect measures it.
        yield return 10;
        SetTipRect(str);
    }

    void SetTipRect(string str)
    {
        RectTransform rt = text_Tip.GetComponent<RectTransform>();
        // The tip box is 64 units wider than the text (a 200-wide text gives 264) and keeps its
        // height.
        image_Tip_Rect.sizeDelta = new Vector2(rt.sizeDelta.x+64,image_Tip_Rect.sizeDelta.y);
    }


    /// <summary>
    /// 初始化矩形镂空指导，目标为图片对象，宽度，高度，镂空目标偏离中心点的偏移量（华容道式拖拽）
    /// </summary>
    /// <param name="target"></param>
    private void InitRectGuidance(Image target, float x, float y, Vector2 offect)
    {
        if (!maskObj.gameObject.activeSelf)
        {
            maskObj.gameObject.SetActive(true);
        }
        if (target.gameObject.name == "TowerBuyBtn")
        {
            maskObj.InitForCamera(target, towerBuyBtnPos, x, y);
        }
        else if (target.gameObject.name == "FireSkillBtn")
        {
            maskObj.InitForCamera(target,skillBtnPos,x,y);
        }else
        {
            maskObj.InitForCamera(target, x, y, offect);
        }

    }

    /// <summary>
    /// 关闭点击屏蔽物体
    /// </summary>
    public void CloseMask()
    {
        maskObj.gameObject.SetActive(false);
    }

    void AddButtonListener(GameObject go, Action ac)
    {
        // The anonymous delegate is not stored, so it can't be taken off with -=. Each call adds
        // one more subscription, and only RemoveButtonListener or DestoryButtonListener clears
        // them.
        EventTriggerListener.GetListener(go).onClick += delegate (GameObject go1)
        {
            ac();
        };
    }

    void RemoveButtonListener(GameObject go)
    {
        EventTriggerListener.GetListener(go).RemoveListener(go);
    }

    void DestoryButtonListener(GameObject go)
    {
        EventTriggerListener script = EventTriggerListener.GetListener(go);
        // Checks with Unity's object truth test before destroying.
        if (script)
        {
            Destroy(script);
        }
    }

    void ShowDragPath(Vector2 startP, RectTransform endP)
    {
        // Starts only when the hand is hidden, so while one path is playing, a later call changes
        // nothing until StopShowDragPath(true) runs. The start is set as an anchored position, but
        // the end is the target's world position read at call time. The tween loops forever.
        if (!dragHandImg.gameObject.activeSelf)
        {
            dragHandImg.gameObject.SetActive(true);
            dragHandImg.anchoredPosition = startP; 
            dragHandImg.DOMove(endP.position, 1f).SetEase(Ease.InCubic).SetLoops(-1);
        }

    }

    public void StopShowDragPath(bool isClose)
    {
        // DOKill stops the loop. Passing false freezes the hand where it is but leaves it visible.
        dragHandImg.DOKill();
        if (isClose)
        {
            dragHandImg.gameObject.SetActive(false);
        }
    }
}
