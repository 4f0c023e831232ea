/*
 * Builds a gallery of endings from a tab-separated text asset and shows each entry as unlocked,
 * newly unlocked or locked according to PlayerPrefs. Start reads the rows, instantiates one copy
 * of item per row under root and refreshes the display, and OnEnable refreshes again whenever the
 * panel is re-enabled. Clicking a row either opens showRoot with its sprite and description and
 * clears its new badge, or opens tipRoot with its hint. Both paths then call cni.CheckNew.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EndPanelManager : MonoBehaviour
{
    public List<string> miaoshuList = new List<string>();
    public TextAsset ts;
    public Sprite[] sprites;
    public GameObject item;
    public int maxcount = 3;

    public Transform root;
    public Transform showRoot;
    public Transform tipRoot;
    public CQCheckNewItem cni;
    // Use this for initialization
    void Start()
    {
        // The first line is skipped; each later line is one ending, with tab-separated columns of
        // which column 1 is the description and column 2 the hint.
        string[] tempstr = ts.text.Split('\n');
        if (tempstr.Length > 1)
        {
            for (int i = 1; i < tempstr.Length; i++)
            {
                miaoshuList.Add(tempstr[i]);
            }
        }
        Init();
        CheckUpdate();
    }
    private void OnEnable()
    {
        CheckUpdate();
    }
    void Init()
    {
        
        for (int i = 0; i < miaoshuList.Count; i++)
        {
            GameObject obj = Instantiate(item, root);
            // Rows are named by their 0-based index so that Click can recover it with int.Parse.
            obj.name = i.ToString();
            obj.SetActive(true);
        }
    }
    void CheckUpdate()
    {
        // PlayerPrefs keys are 1-based and row i-1 is read as root child i, so one child is
        // expected ahead of the instantiated rows; e.g. the first ending uses endislock1 and root
        // child 1.
        for (int i = 1; i <= miaoshuList.Count; i++)
        {
            if (PlayerPrefs.GetInt("endislock" + i) == 1)
            {
                print(PlayerPrefs.GetInt("endislock" + i));
                root.GetChild(i).GetChild(0).gameObject.SetActive(true);
                root.GetChild(i).GetChild(1).gameObject.SetActive(true);
                root.GetChild(i).GetChild(1).GetComponent<Image>().sprite = sprites[i - 1];
                if (PlayerPrefs.GetInt("newendislock" + i)==0)
                {
                    root.GetChild(i).GetChild(2).gameObject.SetActive(true);
                }
                else
                {
                    root.GetChild(i).GetChild(2).gameObject.SetActive(false);
                }
            }
            else
            {
                print(PlayerPrefs.GetInt("endislock" + i));
                root.GetChild(i).GetChild(0).gameObject.SetActive(false);
                root.GetChild(i).GetChild(1).gameObject.SetActive(false);
                root.GetChild(i).GetChild(2).gameObject.SetActive(false);
            }
        }
    }
    public void Click(Transform tr)
    {
        SoundController.instance.PlaySoundEffect(SoundController.instance.acs[0], false);
        int index = int.Parse(tr.name);
        print(index);
        print(PlayerPrefs.GetInt("endislock" + (index + 1)));
        if (PlayerPrefs.GetInt("endislock" + (index + 1)) == 1)
        {
            showRoot.GetChild(0).GetChild(0).GetComponent<Image>().sprite = sprites[index];
            showRoot.GetChild(0).GetChild(1).GetComponent<Text>().text = miaoshuList[index].Split('\t')[1];

            showRoot.gameObject.SetActive(true);
            PlayerPrefs.SetInt("newendislock" + (index + 1), 1);
            root.GetChild(index + 1).GetChild(2).gameObject.SetActive(false);
        }
        else
        {
            tipRoot.GetChild(1).GetChild(0).GetComponent<Text>().text = "提示:\n" + miaoshuList[index].Split('\t')[2];
            tipRoot.gameObject.SetActive(true);
        }
        cni.CheckNew();
    }

}
