/*
 * Turns horizontal mouse swipes into page changes among the first four children of this transform,
 * moving xddRoot child 4 onto xddRoot child nowPage. A drag longer than l that ends to the right
 * goes back a page, and one ending to the left goes forward. At either end xddRoot child 4 shakes
 * instead of moving.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;

public class PageHuaDong : MonoBehaviour
{
    public int nowPage;
    Vector2 pos1;
    public float l;
    public Transform xddRoot;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The press position is kept until release, when its distance to the release point is
            // compared with l.
            pos1 = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (Vector2.Distance(pos1,Input.mousePosition)>l)
            {
                if (Input.mousePosition.x > pos1.x)
                {
                    Right();
                }
                else
                {
                    Left();
                }
            }
        }
    }
    

    void Left()
    {
        if (nowPage < 3)
        {
            // The outgoing page slides to -640 while fading out; zero-length tweens snap the
            // incoming page to 640 and make it transparent, then it slides to 0 and fades in over
            // the same 0.3 seconds.
            transform.GetChild(nowPage).DOLocalMoveX(-640, 0.3f);
            transform.GetChild(nowPage).GetComponent<CanvasGroup>().DOFade(0,0.3f);
            nowPage++;
            xddRoot.GetChild(4).DOMove(xddRoot.GetChild(nowPage).position,0.3f);
            transform.GetChild(nowPage).gameObject.SetActive(true);
            transform.GetChild(nowPage).GetComponent<CanvasGroup>().DOFade(0, 0);

            transform.GetChild(nowPage).DOLocalMoveX(640, 0);
            transform.GetChild(nowPage).DOLocalMoveX(0, 0.3f);
            transform.GetChild(nowPage).GetComponent<CanvasGroup>().DOFade(1, 0.3f);
        }
        else
        {
           xddRoot.GetChild(4).DOShakePosition(0.3f,2,20);
        }
    }
    void Right()
    {
        if (nowPage > 0)
        {
            // Mirror of Left: the outgoing page leaves toward 640 and the incoming one enters from
            // -640.
            transform.GetChild(nowPage).DOLocalMoveX(640, 0.3f);
            transform.GetChild(nowPage).GetComponent<CanvasGroup>().DOFade(0, 0.3f);
            nowPage--;
            xddRoot.GetChild(4).DOMove(xddRoot.GetChild(nowPage).position, 0.3f);
            transform.GetChild(nowPage).gameObject.SetActive(true);
            transform.GetChild(nowPage).GetComponent<CanvasGroup>().DOFade(0, 0);
            transform.GetChild(nowPage).DOLocalMoveX(-640, 0);
            transform.GetChild(nowPage).DOLocalMoveX(0, 0.3f);
            
            transform.GetChild(nowPage).GetComponent<CanvasGroup>().DOFade(1, 0.3f);
        }
        else
        {
            xddRoot.GetChild(4).DOShakePosition(0.3f, 2, 20);
        }
    }

}
