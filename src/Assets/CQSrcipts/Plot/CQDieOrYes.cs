/*
 * Plot-node action for the failure ending. When BagCon.duseDieOrWin is false it disables isCon,
 * plays sound effect 6, unlocks ending tujianIndex in PlayerPrefs, hides the bag and move panels
 * and calls Die with sp. While the flag is true, isOk stays set and Update retries later.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;

public class CQDieOrYes : NodeCompleteAction
{
    [Inject]
    SQLHandler _sh;

    [Inject]
    GameSceneManager gsm;
    public Sprite sp;
    bool isOk = false;

    public int tujianIndex;
    public override string GetTypeName()
    {
        return "沙雕系/失败";
    }

    public override void OnComplete()
    {
        isOk = true;
        if (!BagCon.instance.duseDieOrWin)
        {
            BagCon.instance.isCon = false;
            SoundController.instance.PlaySoundEffect(SoundController.instance.acs[6], false);
            PlayerPrefs.SetInt("endislock" + tujianIndex, 1);
            isOk = false;
            print("失败");
            BagCon.instance.WinOrDieHidePanel();
            gsm.Die(sp);
            FinishActing = true;
        }
        FinishActing = true;
    }
    private void Update()
    {
        // Polls every frame; once duseDieOrWin is cleared, it reruns OnComplete after StartDelay.
        if (isOk) 
        {
            if (!BagCon.instance.duseDieOrWin)
            {
                isOk = false;
                Invoke("OnComplete", StartDelay);
            }
        }
    }
}
