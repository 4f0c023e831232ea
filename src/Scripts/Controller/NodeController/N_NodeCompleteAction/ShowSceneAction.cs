/*
 * Asks the level manager to load level Level and finishes right away, without waiting for the
 * load.
 */
using UnityEngine;
using Zenject;

public class ShowSceneAction : NodeCompleteAction
{
    [Inject] private LevelManager _lm;
    public int Level;
    public override string GetTypeName() => "场景/进入场景";
    public override void OnComplete()
    {
        _lm.LoadLevel(Level);
        FinishActing = true;
    }
}
