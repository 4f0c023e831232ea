/*
 * Plot-node action that calls HideSetTipBtn on the injected GameSceneManager, then finishes.
 */
using UnityEngine;
using Zenject;


public class CQHideSrtTipBtn : NodeCompleteAction
{
    [Inject]
    GameSceneManager gsm;
    

    public override string GetTypeName()
    {
        return "沙雕系/关闭设置攻略按钮";
    }

    public override void OnComplete()
    {
        gsm.HideSetTipBtn();
        FinishActing = true;
    }
}
