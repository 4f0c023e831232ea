/*
 * Applies PlayType to every DOTweenAnimation component on Go: play forward from the start, play
 * backwards, rewind, restart or kill. It then waits for the longest delay plus duration among them
 * before finishing.
 */
using DG.Tweening;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class PlayDoTweenAnimationAction : NodeCompleteAction
{
    public enum Type { Forward,Backword ,Reset, Restart ,Kill}

    public GameObject Go;
    public Type PlayType;
    public override string GetTypeName() => "动画/播放Dotween动画";
    //为了方便使用observable，使用awaittask封装代码
    public override async void OnComplete()
    {
        var doTweenAnimation = Go.GetComponents<DOTweenAnimation>();
        foreach (var item in doTweenAnimation)
        {
            switch (PlayType)
            {
                case Type.Forward: { item.DORewind(); item.DOPlayForward(); break; }
                case Type.Backword: { item.DOPlayBackwards(); break; }
                case Type.Reset: { item.DORewind(); break; }
                case Type.Restart: { item.DORestart(); break; }
                case Type.Kill: { item.DOKill(); break; }
            }
        }
        // The wait ignores PlayType, so Kill and Reset also wait the full length, rounded up to
        // milliseconds. E.g. delays 0 and 0.5 with durations 1 and 1 give 1.5 s, so 1500 ms. Go
        // needs at least one DOTweenAnimation, since Max throws on an empty array.
        await Task.Delay(Mathf.CeilToInt(doTweenAnimation.Max(n => n.delay + n.duration) * 1000));
        FinishActing = true;
    }
}
