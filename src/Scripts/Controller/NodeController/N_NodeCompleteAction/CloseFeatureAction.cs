/*
 * Closes the current feature through GameSceneManager and finishes only when that awaited close
 * completes.
 */
using Zenject;
public class CloseFeatureAction : NodeCompleteAction
{
    [Inject] private GameSceneManager _gsm;
    public override string GetTypeName() => "特写/关闭当前特写";
    public override async void OnComplete()
    {
        await _gsm.CloseCurrentFeature();
        FinishActing = true;
    }
}
