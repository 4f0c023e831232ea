/*
 * Styles its child level buttons each time it is enabled. Child i stands for level start + i,
 * which is compared against nowlockLevel from PlayerPrefs. Locked levels are greyed, unclickable
 * and have their second child hidden; the next level is bright and clickable; passed levels are
 * bright with their second child shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class CQLevelUnLock : MonoBehaviour
{
    public int start;
    public int end;
    public int nowIndex;
    public int endLevel;
    // Start is called before the first frame update
    void Start()
    {

    }

    private void OnEnable()
    {
        nowIndex = PlayerPrefs.GetInt("nowlockLevel");
        // With start 1, end 5 and nowlockLevel 2, levels 1–2 show as passed, 3 as open and 4–5 as
        // locked; a missing key reads as 0, which opens only level 1.
        for (int i = 0; i < end - start + 1; i++)
        {
            // endLevel is styled only when it is exactly the next level; otherwise the loop leaves
            // it unchanged, even if it is passed or locked.
            if (start + i == endLevel)//当前进入到哪个关卡
            {
                if (start + i == nowIndex + 1)
                {
                    print(start + i);
                    transform.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, 1);
                    transform.GetChild(i).GetComponent<Image>().raycastTarget = true;
                }

            }
            else if (start + i > nowIndex + 1)
            {
                print(start + i);
                transform.GetChild(i).GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f, 1);
                transform.GetChild(i).GetComponent<Image>().raycastTarget = false;

                transform.GetChild(i).GetChild(1).gameObject.SetActive(false);
            }
            else if (start + i == nowIndex + 1)
            {
                print(start + i);
                print("解锁");
                transform.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, 1);
                transform.GetChild(i).GetComponent<Image>().raycastTarget = true;

                transform.GetChild(i).GetChild(1).gameObject.SetActive(false);
            }
            else if (start + i <= nowIndex)
            {
                print(start + i);
                print("已过关");
                transform.GetChild(i).GetComponent<Image>().color = new Color(1, 1, 1, 1);
                transform.GetChild(i).GetComponent<Image>().raycastTarget = true;
                transform.GetChild(i).GetChild(1).gameObject.SetActive(true);
                transform.GetChild(i).GetChild(1).GetComponent<Image>().color = new Color(1, 1, 1, 1);


            }

        }
    }
}
