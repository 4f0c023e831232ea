/*
 * Victory action for a completion node: it marks an ending as unlocked and passes the win sprite
 * to the scene manager. If a win or death is already under way when it fires, Update waits for
 * that to clear and retries after StartDelay.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using Zenject;

public class CQWin : NodeCompleteAction
{
    [Inject] private SQLHandler _sh;

    [Inject] private GameSceneManager gsm;

    public Sprite sp;
    bool isOk;
    public int tujianIndex;
    public override string GetTypeName()
    {
        return "沙雕系/胜利";
    }
    public override void OnComplete()
    {
        isOk = true;
        // When BagCon's flag is set, isOk stays true so Update retries later; FinishActing is set
        // in both branches.
        if (!BagCon.instance.duseDieOrWin)
        {
            BagCon.instance.isCon = false;
            SoundController.instance.PlaySoundEffect(SoundController.instance.acs[7], false);

            PlayerPrefs.SetInt("endislock"+tujianIndex,1);
            isOk = false;
            print("胜利");
            BagCon.instance.WinOrDieHidePanel();
            gsm.Win(sp);
            FinishActing = true;
        }
        FinishActing = true;
    }
    void Update()
    {
        if (isOk && !BagCon.instance.duseDieOrWin)
        {
            isOk = false;
            Invoke("OnComplete", StartDelay);
        }
    }
}
