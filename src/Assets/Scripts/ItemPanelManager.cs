/*
 * Builds the item collection grid from a text asset and shows unlocked items, their new-item
 * badges and a detail view. Start parses the descriptions, creates one slot per description and
 * applies the unlock state from PlayerPrefs; OnEnable reapplies it each time the panel opens. Keys
 * itemislock and newItemislock are numbered from 1, while slot names and the sprite and
 * description lists are numbered from 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ItemPanelManager : MonoBehaviour
{
    public List<string> miaoshuList = new List<string>();
    public TextAsset ts;
    public Sprite[] sprites;
    public GameObject item;
    public int maxcount = 3;

    public Transform root;
    public Transform showRoot;
    public static ItemPanelManager instance;
    public CQCheckNewItem cni;
    /// <summary>
    /// Maps each sprite name to its 1-based position; duplicate sprite names make Dictionary.Add
    /// throw.
    /// </summary>
    public Dictionary<string, int> itemaddspriteglDic = new Dictionary<string, int>();
    // Use this for initialization
    void Start()
    {
        instance = this;
        // The first line is a header; every later line becomes one description, including an empty
        // last entry if the text ends with a newline.
        string[] tempstr = ts.text.Split('\n');
        if (tempstr.Length > 1)
        {
            for (int i = 1; i < tempstr.Length; i++)
            {
                miaoshuList.Add(tempstr[i]);
            }
        }
        for (int i = 0; i < sprites.Length; i++)
        {
            itemaddspriteglDic.Add(sprites[i].name,i+1);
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
            // The 0-based name is what Click parses back into an index.
            obj.name = i.ToString();
            obj.SetActive(true);
        }
    }

    void CheckUpdate()
    {
        // Slots are read at child index i, one past their 0-based name, so root's child 0 is not a
        // slot; before Start the list is empty and this loop does nothing.
        for (int i = 1; i <= miaoshuList.Count; i++)
        {
            if (PlayerPrefs.GetInt("itemislock" + i) == 1)
            {
                print(PlayerPrefs.GetInt("itemislock" + i));
                root.GetChild(i).GetComponent<Image>().raycastTarget = true;
                root.GetChild(i).GetChild(0).gameObject.SetActive(true);
                root.GetChild(i).GetChild(1).gameObject.SetActive(true);
                root.GetChild(i).GetChild(1).GetComponent<Image>().sprite = sprites[i - 1];
                // Child 2 is the new badge, shown until the item has been opened once through
                // Click.
                if (PlayerPrefs.GetInt("newItemislock" + i) == 0)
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
                print(PlayerPrefs.GetInt("itemislock" + i));
                root.GetChild(i).GetComponent<Image>().raycastTarget = false;
                root.GetChild(i).GetChild(0).gameObject.SetActive(false);
                root.GetChild(i).GetChild(1).gameObject.SetActive(false);
                root.GetChild(i).GetChild(2).gameObject.SetActive(false);
            }
        }
    }
    public void Click(Transform tr)
    {
        SoundController.instance.PlaySoundEffect(SoundController.instance.acs[0], false);
        // Clicking slot "2" shows sprites[2] and the second tab field of miaoshuList[2], stores
        // newItemislock3 and hides the badge on root child 3.
        int index = int.Parse(tr.name);
        showRoot.GetChild(0).GetChild(0).GetComponent<Image>().sprite= sprites[index];
        showRoot.GetChild(0).GetChild(1).GetComponent<Text>().text= miaoshuList[index].Split('\t')[1];
        
        PlayerPrefs.SetInt("newItemislock" + (index + 1), 1);
        root.GetChild(index + 1).GetChild(2).gameObject.SetActive(false);
        showRoot.gameObject.SetActive(true);
        cni.CheckNew();
    }

}
