/*
 * A plot node action that calls the injected GameSceneManager's ShowMenu when the node completes.
 */
using UnityEngine;
using Zenject;
public class CQBackMenu : NodeCompleteAction
{
    [Inject]
    GameSceneManager gsm;
    public override string GetTypeName()
    {
        return "沙雕系/返回开始界面";
    }

    public override void OnComplete()
    {
        gsm.ShowMenu();
        FinishActing = true;
    }
}
