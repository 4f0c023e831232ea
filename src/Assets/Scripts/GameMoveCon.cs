/*
 * Slides gameRoot horizontally between three pages, at local x bjz, 0 and -bjz for nowMoveIndex 0,
 * 1 and 2, and shows the left or right button only where a further page exists. Start derives bjz
 * from the screen's aspect ratio and then snaps to the current page. onMove blocks new moves until
 * the DOTween move finishes, and MoveBtn also refuses to move while BagCon.instance.ismove is
 * false.
 */
using UnityEngine;
using DG.Tweening;

public class GameMoveCon : MonoBehaviour
{
    public int nowMoveIndex = 1;
    public Transform gameRoot;
    public GameObject rightBtn;
    public GameObject leftBtn;
    public float bjz;
    public float v;
    float speed = 0.4f;

    bool onMove = false;


    // Use this for initialization
    void Start()
    {
        v = 0;
        print(Screen.width);
        print(Screen.height);
        if (Screen.width > Screen.height)
        {
            // v is the short side divided by the long side, so it is the same in portrait and
            // landscape; e.g. 1080x1920 gives 0.5625.
            v = (float)Screen.height / Screen.width;
        }
        else if (Screen.height > Screen.width)
        {
            v = (float)Screen.width / Screen.height;
        }
        else
        {
            bjz = 600;
        }

        // Rounds v to four decimals through a string round trip before the ratios are matched.
        v = float.Parse(v.ToString("#0.0000"));
        // Ratios are tested in order and the first within 0.03 wins; e.g. v 0.61 matches 0.625
        // first and gets 560 rather than 575. A square screen leaves v at 0 and falls through to
        // 600.
        if (Mathf.Abs(0.5f-v)<=0.03f)
        {
            bjz = 640;
        }
        else if(Mathf.Abs(0.5625f - v) <= 0.03f)
        {
            bjz = 600;
        }
        else if (Mathf.Abs(0.625f - v) <= 0.03f)
        {
            bjz = 560;
        }
        else if (Mathf.Abs(0.6f - v) <= 0.03f)
        {
            bjz = 575;
        }
        else if (Mathf.Abs(0.4615f - v) <= 0.03f)
        {
            bjz = 640;
        }
        else
        {
            bjz = 600;
        }
        MoveGame();
    }

    public void MoveBtn(int i)
    {
        if (onMove)
        {
            return;
        }
        if (!BagCon.instance.ismove)
        {
            return;
        }
        SoundController.instance.PlaySoundEffect(0,false);
        // Steps that would leave the range 0 to 2 are ignored, though the click sound has already
        // played.
        if (nowMoveIndex + i >= 0 && nowMoveIndex + i <= 2)
        {
            nowMoveIndex += i;
            MoveGame();
        }
    }
    public void MoveGame()
    {
        switch (nowMoveIndex)
        {
            case 0:
                onMove = true;
                gameRoot.DOLocalMoveX(bjz, speed).OnComplete(() => { onMove = false; });
                leftBtn.SetActive(false);
                rightBtn.SetActive(true);
                leftBtn.SetActive(false);
                rightBtn.SetActive(true);
                break;
            case 1:
                onMove = true;
                gameRoot.DOLocalMoveX(0, speed).OnComplete(() => { onMove = false;});
                leftBtn.SetActive(true);
                rightBtn.SetActive(true);
                break;
            case 2:
                onMove = true;
                gameRoot.DOLocalMoveX(-bjz, speed).OnComplete(() => { onMove = false; });
                leftBtn.SetActive(true);
                rightBtn.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Works like MoveGame but takes the page and duration from the caller, and records i as the
    /// current page.
    /// </summary>
    public void MoveGame(int i,float t)
    {
        switch (i)
        {
            case 0:
                onMove = true;
                gameRoot.DOLocalMoveX(bjz, t).OnComplete(() => { onMove = false; });
                leftBtn.SetActive(false);
                rightBtn.SetActive(true);
                leftBtn.SetActive(false);
                rightBtn.SetActive(true);
                break;
            case 1:
                onMove = true;
                gameRoot.DOLocalMoveX(0, t).OnComplete(() => { onMove = false; });
                leftBtn.SetActive(true);
                rightBtn.SetActive(true);
                break;
            case 2:
                onMove = true;
                gameRoot.DOLocalMoveX(-bjz, t).OnComplete(() => { onMove = false; });
                leftBtn.SetActive(true);
                rightBtn.SetActive(false);
                break;
        }
        nowMoveIndex = i;
    }

}
