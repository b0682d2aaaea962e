/*
 * Drives one in-scene tower upgrade button showing a tower's image, its level and the next upgrade
 * price. Buying raises the level, records it by tower name in a static map shared by all
 * instances, and raises actionSceneTowerLvlUp. SetTowerData must run before OnLvlUp, which reads
 * towerData, and clearInSceneTowerData empties the shared map.
 */
using System;
using System.Collections.Generic;
using TMPro;
using TowerDefense.Level;
using TowerDefense.Towers;

public class SceneTowerLvl : UnityEngine.MonoBehaviour
{
    public int currentLvl = 1;
    public TextMeshProUGUI lvTextNew;
    public TextMeshProUGUI cashTextNew;
    public UnityEngine.UI.Image cashIcon;

    public int upgradeCash = 100;
    /// <summary>
    /// The map is static, so recorded levels outlive any single instance. Because it is keyed by
    /// towerName, buttons for towers with the same name share one entry.
    /// </summary>
    protected static Dictionary<string, int> inSceneTowerLvl = new Dictionary<string, int>();
    protected Tower towerData;

    public bool canInteract = true;
    public event Action<TowerLevelUp> actionSceneTowerLvlUp;
    public void SetTowerData(Tower td)
    {
        towerData = td;
        // This resets inSceneTowerLevel on the Tower object itself; this button's currentLvl is
        // left unchanged.
        td.inSceneTowerLevel = 0;
        GetComponent<UnityEngine.UI.Image>().sprite = td.uiImage;
    }
    /// <summary>
    /// Does nothing without a Button component. Otherwise it greys the texts and the icon to 120,
    /// 120, 120 when disabled and restores white when enabled.
    /// </summary>
    public void enableSceneTower(bool enable)
    {
        UnityEngine.UI.Button comp = GetComponent<UnityEngine.UI.Button>();
        if (comp)
        {
            comp.interactable = enable;
            canInteract = enable;

            UnityEngine.Color32 cl;
            if(!enable)
            {
                cl = new UnityEngine.Color32(120, 120, 120, 255);
            }
            else
            {
                cl = new UnityEngine.Color32(255, 255, 255, 255);
            }
            lvTextNew.faceColor = cl;
            cashTextNew.faceColor = cl;
            cashIcon.color = cl;
        }
    }
    /// <summary>
    /// Opponent lookups always return 0. Player lookups return the stored level, or 0 for a name
    /// that was never upgraded.
    /// </summary>
    public static int getInSceneTowerLvl(string name, bool opponent = false)
    {
        if(!opponent)
        {
            Dictionary<string, int> tmpDic = inSceneTowerLvl;
            if (tmpDic.ContainsKey(name))
            {
                return tmpDic[name];
            }
        }
        else
        {
            return 0;
        }

        return 0;
    }

    public static void clearInSceneTowerData()
    {
        inSceneTowerLvl.Clear();
    }

    public void OnLvlUp()
    {
        // The purchase comes first: a failed one leaves the level, the static map and upgradeCash
        // unchanged and raises no event.
        if (!Core.Utilities.Singleton<LevelManager>.instance.currency.TryPurchase(upgradeCash))
        {
            return;
        }
        currentLvl++;
        lvTextNew.text = "Lv:" + currentLvl.ToString();

        Dictionary<string, int> dicTmp = inSceneTowerLvl;
        if (dicTmp.ContainsKey(towerData.towerName))
        {
            dicTmp[towerData.towerName] = currentLvl;
        }
        else
        {
            dicTmp.Add(towerData.towerName, currentLvl);
        }
        // Each purchase raises the next price by 100, so prices run 100, 200, 300 and so on from
        // the default.
        upgradeCash += 100;
        cashTextNew.text = upgradeCash.ToString();
        if (actionSceneTowerLvlUp != null)
        {
            // Both fields of the TowerLevelUp struct are set before it is passed to the handlers.
            TowerLevelUp tdu;
            tdu.towerName = towerData.towerName;
            tdu.newLvl = currentLvl;
            actionSceneTowerLvlUp(tdu);
        }
    }
}
