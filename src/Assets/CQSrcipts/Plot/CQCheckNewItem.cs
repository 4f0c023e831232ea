/*
 * Shows lockGo while any numbered entry is flagged 1 under saveKey1 but not under saveKey2 in
 * PlayerPrefs, and rechecks on Start and on each enable.
 */
using UnityEngine;
public class CQCheckNewItem : MonoBehaviour
{
    public string saveKey1;
    public string saveKey2;
    public int count;
    public GameObject lockGo;
    void Start()
    {
        CheckNew();
    }

    void OnEnable()
    {
        CheckNew();
    }
    public void CheckNew()
    {
        lockGo.SetActive(false);
        for (int i = 1; i <= count; i++)
        {
            // Keys are the prefix plus the index, so with count 3 it reads saveKey1 + "1" through
            // saveKey1 + "3"; a missing key reads as 0.
            if (PlayerPrefs.GetInt(saveKey1 + i.ToString()) == 1 && PlayerPrefs.GetInt(saveKey2 + i.ToString()) == 0)
            {
                lockGo.SetActive(true);
                break;
            }
        }

    }

}
