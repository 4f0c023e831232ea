/*
 * Runs a tap-to-fill minigame. Each accepted ClickBtn adds 0.2 to the progress value jdv, Update
 * drains it and copies it into the slider, and g1 to g5 are switched on and off to show the
 * current pose. Without target active, a full bar starts a 5-second tween back to zero; with
 * target active, a full bar ends the game and shows nextgo. iscan blocks clicks while a pose
 * animation or the drain tween runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class YwqzGame : MonoBehaviour
{
    public float jdv = 0;
    public bool isOver = false;
    public Slider sl;
    public GameObject target;
    public GameObject g1;
    public GameObject g2;
    public GameObject g3;
    public GameObject g4;
    public GameObject g5;
    private GameObject timer;
    public GameObject nextgo;
    public bool iscan = true;

    // Start is called before the first frame update
    void Start()
    {
        UpdateSliderShow();
        // An empty object used only as a tween target, so DOLocalMoveX on it acts as a 0.5-second
        // delay before OnComplete.
        timer = new GameObject("t");
    }

    private void OnDestroy()
    {
        Destroy(timer);
    }

    /// <summary>
    /// Set once the switch to target has been handled, so the reset in Update runs a single time.
    /// </summary>
    private bool isgw = false;

    public void ClickBtn()
    {
        if (isOver)
        {
            return;
        }
        if (!iscan)
        {
            return;
        }

        if (target.activeSelf)
        {
            g1.SetActive(false);
            iscan = false;
            jdv += 0.2f;
            if (jdv >= 1)
            {
                isOver = true;
                jdv = 1;
                g1.SetActive(false);
                g2.SetActive(false);
                g3.SetActive(false);
                g4.SetActive(false);
                g5.SetActive(true);
                nextgo.SetActive(true);
            }
            else
            {
                Ani2();
            }
        }
        else
        {
            iscan = false;
            jdv += 0.2f;
            if (jdv >= 1)
            {
                jdv = 1;
                g1.SetActive(false);
                g3.SetActive(true);

                // Tweens jdv from its current value down to 0 over 5 seconds; clicks stay blocked
                // until it completes and restores g1.
                DOTween.To(() =>
                {
                    return jdv;
                }, x =>
                {
                    jdv = x;
                }, 0, 5).OnComplete(() =>
                {
                    iscan = true;
                    g3.SetActive(false);
                    g1.SetActive(true);
                });
            }
            else
            {
                Ani1();
            }
        }

        UpdateSliderShow();
    }

    private void UpdateSliderShow()
    {
        sl.value = jdv;
    }
    void Ani1()
    {
        g1.SetActive(false);
        g2.SetActive(true);
        timer.transform.DOLocalMoveX(1, 0.5f).OnComplete(() =>
            {
                g2.SetActive(false);
                g1.SetActive(true);
                iscan = true;
            });
    }
    void Ani2()
    {
        g1.SetActive(false);
        g4.SetActive(false);
        g2.SetActive(true);
        timer.transform.DOLocalMoveX(1, 0.5f).OnComplete(() =>
        {
            g2.SetActive(false);
            g4.SetActive(true);
            iscan = true;
        });
    }

    // Update is called once per frame
    void Update()
    {
        UpdateSliderShow();
        if (!isOver)
        {
            if (jdv > 0)
            {
                // Drains 0.1 per second, so a full bar empties in 10 seconds.
                jdv -= Time.deltaTime / 10f;
                // A switch to target is noticed only on a frame where jdv is above zero.
                // DOTween.Clear kills every tween, including pending Ani callbacks, which is why
                // iscan is reopened here.
                if (target.activeSelf && !isgw)
                {
                    isgw = true;
                    iscan = true;
                    DOTween.Clear();
                    jdv = 0;
                    g1.SetActive(false);
                    g2.SetActive(false);
                    g3.SetActive(false);
                    g4.SetActive(true);
                }
            }
        }
    }
}
