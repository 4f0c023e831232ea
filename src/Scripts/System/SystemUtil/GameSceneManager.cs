/*
 * Drives the game's screens. It swaps the menu, level-select, game and win/lose panels,
 * instantiates scene and feature prefabs through the Zenject container under their own roots, and
 * plays a black fade using the Image on this object. Each scene load clears both the scene and
 * feature roots first, and every third load can show an interstitial ad. Win and Die hide the
 * in-game buttons and show the ending panel with a supplied sprite, while NextBtn and ResBtn hand
 * control back to LevelManager. A static instance is set in Awake for access from other code.
 */
using DG.Tweening;
using System.Threading.Tasks;
using Unity.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System;
using UniRx.Async;
using UniRx;

public class GameSceneManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake overwrites it.
    /// </summary>
    public static GameSceneManager instance;

    [SerializeField]
    GameObject SceneRoot;
    [SerializeField]
    GameObject FeatureRoot;
    [SerializeField]
    GameObject UIRoot;
    /// <summary>
    /// Image on this same GameObject, used as the full-screen fade overlay in ShowBlackScreen.
    /// </summary>
    Image img;
    public GameObject menuPanel;
    public GameObject selectPanel;
    public GameObject gamePanel;
    public GameObject winOrDieRoot;

    [Inject]
    DiContainer _container;
    [Inject]
    LevelManager lm;
    [Inject]
    ADManager adm;
    public Color dimianColor;
    public Color qiangbiColor;
    public Color[] color1, color2;
    /// <summary>
    /// Counts ShowScene calls so that every third one can trigger an interstitial.
    /// </summary>
    int adc;



    public bool islayanjing;

    public GameObject buyadBtn;

    public ItemPanelManager ipm;

    void Awake()
    {
        instance = this;
        img = GetComponent<Image>();
        ReSetActivation();
    }

    void Start()
    {
        adm.ShowBanner();
        adm.ShowIntersect();

        ShowMenu();
    }

    public void ReSetActivation()
    {
        // Gathers every descendant of the three roots; Union drops duplicates, and only objects
        // carrying an ActivationRecorder get CheckActivation called.
        foreach (var actRec in SceneRoot.Descendants()
            .Union(FeatureRoot.Descendants())
            .Union(UIRoot.Descendants())
            .Where(n => n.GetComponent<ActivationRecorder>())
            .Select(n => n.GetComponent<ActivationRecorder>()))
        {
            actRec.CheckActivation();
        }
    }

    public async Task ShowBlackScreen(IObservable<Unit> ActionWhenBlack, IObservable<Unit> ActionWhenFinish, float FadeTime)
    {
        // Blocks clicks through the overlay while it is shown; cleared only after the finish
        // action completes.
        img.raycastTarget = true;
        img.DOFade(1, FadeTime).SetEase(Ease.OutQuad);
        // Waits the fade time in milliseconds, rounded up, e.g. 0.35 s becomes 350 ms; the wait is
        // timed rather than tied to the tween finishing.
        await Task.Delay(Mathf.CeilToInt(FadeTime * 1000));

        // A null observable skips this step; otherwise it is awaited before fading back in, so
        // work done here happens while the screen is black.
        if (ActionWhenBlack != null) await ActionWhenBlack.ToUniTask();

        img.DOFade(0, FadeTime).SetEase(Ease.InQuad);
        await Task.Delay(Mathf.CeilToInt(FadeTime * 1000));

        if (ActionWhenFinish != null) await ActionWhenFinish.ToUniTask();

        img.raycastTarget = false;
    }

    public async Task ShowFeature(GameObject Feature)
    {
        // Going through the container lets the prefab's injected members be filled.
        _container.InstantiatePrefab(Feature, FeatureRoot.transform);
    }

    public async Task CloseCurrentFeature()
    {
        // Removes only the last child, the most recently added feature; does nothing when the root
        // is empty.
        if (FeatureRoot.transform.childCount > 0)
            Destroy(FeatureRoot.transform.GetChild(FeatureRoot.transform.childCount - 1).gameObject);
    }

    public async Task ShowScene(SceneInfoBase scene)
    {

        // Calls 1 and 2 only count; on call 3 the counter resets to 0 and the interstitial shows
        // if ready, and a not-ready ad is skipped rather than deferred.
        adc++;
        if (adc == 3)
        {
            adc = 0;
            if (adm.IsInterstitialReady)
            {
                adm.ShowIntersect();
            }
        }

        // Old scene and open features are destroyed before the new scene prefab is created.
        ClearRoots();

        var go = _container.InstantiatePrefab(scene.SceneGo, SceneRoot.transform);

        _container.Inject(go);
    }

    public void ShowMenu()
    {
        gamePanel.SetActive(false);
        menuPanel.SetActive(true);
        selectPanel.SetActive(false);
        winOrDieRoot.SetActive(false);
    }

    public void ShowSelectPanel()
    {
        gamePanel.SetActive(false);
        menuPanel.SetActive(false);
        selectPanel.SetActive(true);
        winOrDieRoot.SetActive(false);
    }

    public void ShowGamePanel()
    {
        // Writes a fixed prefix plus lm.nowlevel into the first child of LevelText.
        gamePanel
         .transform.Find("LevelText")
         .GetChild(0)
         .GetComponent<Text>().text = "关卡" + lm.nowlevel.ToString();

        gamePanel.SetActive(true);
        // Children are picked by index, so reordering gamePanel's children changes which objects
        // get turned on and off.
        gamePanel
            .transform
            .GetChild(0).gameObject.SetActive(true);
        gamePanel.transform
            .GetChild(2).gameObject.SetActive(false);
        winOrDieRoot.SetActive(false);
        menuPanel.SetActive(false);
        selectPanel.SetActive(false);
    }

    public void BackMenu()
    {
        ClearRoots();
        ShowMenu();
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void Win(Sprite sp)
    {
        // Alpha is reset to 0 first so the one-second fade always starts from transparent, even on
        // repeated wins.
        winOrDieRoot.transform.Find("Win").Find("结局图").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        gamePanel.transform.Find("SetBtn").gameObject.SetActive(false);
        gamePanel.transform.Find("TipBtn").gameObject.SetActive(false);
        gamePanel.transform.Find("LevelText").gameObject.SetActive(false);
        winOrDieRoot.transform.Find("Win").Find("结局图").GetComponent<Image>().DOFade(1, 1);
        winOrDieRoot.transform.Find("Win").Find("结局图").GetComponent<Image>().sprite = sp;
        winOrDieRoot.transform
            .Find("Win").gameObject.SetActive(true);
        winOrDieRoot.transform
            .Find("Die").gameObject.SetActive(false);
        winOrDieRoot.SetActive(true);

    }

    public void Die(Sprite sp)
    {
        // Same fade-in as Win, but through the Die panel's CanvasGroup so the whole panel fades.
        winOrDieRoot.transform.Find("Die").GetComponent<CanvasGroup>().alpha = 0;
        winOrDieRoot.transform.Find("Die").GetComponent<CanvasGroup>().DOFade(1, 1);
        gamePanel.transform.Find("SetBtn").gameObject.SetActive(false);
        gamePanel.transform.Find("TipBtn").gameObject.SetActive(false);
        gamePanel.transform.Find("LevelText").gameObject.SetActive(false);
        winOrDieRoot.transform.Find("Die").Find("结局图").GetComponent<Image>().sprite = sp;
        winOrDieRoot.transform
            .Find("Win").gameObject.SetActive(false);
        winOrDieRoot.transform
            .Find("Die").gameObject.SetActive(true);
        winOrDieRoot.SetActive(true);

    }

    public void NextBtn()
    {
        // The level advances before the panel is rebuilt, so the label shows the new number.
        lm.NextLevel();
        ShowGamePanel();
    }


    public void ResBtn()
    {
        // Turning child 0 off and on again makes its components run their disable and enable
        // handling before the current level is reloaded.
        gamePanel.transform
            .GetChild(0).gameObject.SetActive(false);
        gamePanel.transform
            .GetChild(0).gameObject.SetActive(true);
        lm.LoadLevel(lm.nowlevel);
    }

    public void HideSetTipBtn()
    {
        gamePanel.SetActive(false);
    }



    public void SetVol(Transform tr)
    {
        // The state of child 0 decides: active means music on, so the click mutes and swaps to
        // child 1; otherwise volume goes back to 1.
        if (tr.GetChild(0).gameObject.activeSelf)
        {
            SoundController.instance.BackgroundMusicVolume = 0;
            tr.GetChild(0).gameObject.SetActive(false);
            tr.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            SoundController.instance.BackgroundMusicVolume = 1;
            tr.GetChild(0).gameObject.SetActive(true);
            tr.GetChild(1).gameObject.SetActive(false);
        }

    }


    public void LayjColor()
    {
        // Flips the flag, then enables the Animator at "bg/lyj" under the menu only while the flag
        // is true.
        islayanjing = !islayanjing;
        if (islayanjing)
        {
            menuPanel.transform.Find("bg/lyj").GetComponent<Animator>().enabled = true;
        }
        else
        {
            menuPanel.transform.Find("bg/lyj").GetComponent<Animator>().enabled = false;
        }
    }






    public void RestorBuyBtn()
    {
        InAppPurchseController.GetAndInit(_container).RestorePurchases();
    }


    public void DesAd()
    {
        // Skips the purchase when the ad manager's isDesAd equals 1.
        if (adm.isDesAd == 1) return;
        InAppPurchseController.GetAndInit(_container).BuyRemoveAds();
    }


    public void ShowBuyPanel()
    {
        // Invoke finds the method by its name string, so renaming HideBuyPanel would silently stop
        // this call.
        Invoke("HideBuyPanel", 5);
    }

    public void HideBuyPanel()
    {
    }


    public void HideBuyBtn()
    {
        buyadBtn.SetActive(false);
    }

    private void ClearRoots()
    {
        // UIRoot is left alone, so panels survive scene changes and BackMenu.
        SceneRoot.Children().Destroy();
        FeatureRoot.Children().Destroy();
    }
}
