/*
 * Shows the hint slots for the current level and unlocks them one at a time after a reward ad.
 * Start reads a text asset into one tab-separated line per level, and each update rebuilds the
 * slots from the line for lm.nowlevel. Unlock state lives in PlayerPrefs under savekey plus level
 * plus slot index, and CQWinOrDiePanel reads and writes the same keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CQTipPanelManager : MonoBehaviour
{
    public TextAsset ts;
    public List<string> tips = new List<string>();
    [Inject]private LevelManager lm;
    [Inject]private ADManager adm;
    public Transform root;
    public string savekey = "tipslevel";
    public int nowIndex = 0;
    public int nowtipsCount;
    public List<string> nowleveltips = new List<string>();
    void Awake()
    {
        
    }

    public void Refresh()
    {
        OnEnable();
    }
    /// <summary>
    /// Unity calls OnEnable before Start, so on the first enable tips is still empty and the update
    /// at most hides the slots; Start then runs it again with the parsed list.
    /// </summary>
    private void OnEnable()
    {

        nowIndex = lm.nowlevel;

        UpdateNowLevelTip();
    }

    void UpdateNowLevelTip()
    {
        
        // Levels count from 1 here, since line nowIndex - 1 is used, so level 0 returns before
        // touching any slot.
        if (lm.nowlevel == 0)
        {
            return;
        }
        nowleveltips = new List<string>();
        // Only the first four slots are reset; root needs at least nowtipsCount children for the
        // loop below.
        for (int i = 0; i < 4; i++)
        {
            root.GetChild(i).gameObject.SetActive(false);
        }
        if (nowIndex <= tips.Count)
        {
            print(tips[nowIndex - 1]);
            // The first tab field is skipped and each further field is one hint: a line "3\tA\tB"
            // gives nowtipsCount 2 and fills slots 0 and 1.
            string[] tempstr = tips[nowIndex - 1].Split('\t');
            print(tempstr.Length);
            nowtipsCount = tempstr.Length - 1;
            for (int i = 0; i < nowtipsCount; i++)
            {
                nowleveltips.Add("提示\n" + tempstr[i + 1]);
                root.GetChild(i).GetChild(0).GetComponent<Text>().text = "提示\n" + tempstr[i + 1];
                // A value of 1 under a key such as tipslevel3_0 means the hint is unlocked, so its
                // cover (child 1) is hidden; a missing key reads as 0.
                if (PlayerPrefs.GetInt(savekey + nowIndex + "_" + i) == 1)
                {
                    root.GetChild(i).GetChild(1).gameObject.SetActive(false);
                }
                else
                {
                    // A cover is clickable only when the hint before it is unlocked; otherwise it
                    // is greyed to 0.7 and ignores raycasts. Slot 0's cover keeps its colour and
                    // raycast setting from the scene.
                    if (i > 0)
                    {
                        if (PlayerPrefs.GetInt(savekey + nowIndex + "_" + (i - 1)) == 0)
                        {
                            root.GetChild(i).GetChild(1).GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f, 1);
                            root.GetChild(i).GetChild(1).GetComponent<Image>().raycastTarget =false;
                        }
                        else
                        {
                            root.GetChild(i).GetChild(1).GetComponent<Image>().color = new Color(1f, 1f,1f, 1);
                            root.GetChild(i).GetChild(1).GetComponent<Image>().raycastTarget = true;
                        }
                    }
                    root.GetChild(i).GetChild(1).gameObject.SetActive(true);
                }
                
                root.GetChild(i).gameObject.SetActive(true);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        string[] tempstr = ts.text.Split('\n');
        if (tempstr.Length > 1)
        {
            for (int i = 1; i < tempstr.Length; i++)
            {
                tips.Add(tempstr[i]);
            }
        }
        nowIndex = lm.nowlevel;
        UpdateNowLevelTip();

    }
    public void LookAdClick()
    {
        // With no ad ready nothing happens. The callback unlocks only the lowest locked slot, then
        // rebuilds so the next cover becomes clickable.
        if (adm.IsRewardVideoReady)
        {
            adm.ShowRewardVideo(() => {
                for (int i = 0; i < nowtipsCount; i++)
                {
                    if (PlayerPrefs.GetInt(savekey + nowIndex + "_" + i) == 0)
                    {
                        PlayerPrefs.SetInt(savekey + nowIndex + "_" + i, 1);

                        root.GetChild(i).GetChild(1).gameObject.SetActive(false);
                        UpdateNowLevelTip();

                        print(233);
                        return;
                    }
                }
            });
           
        }

       
    }
    public bool LookAD()
    {

        return true;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
