/*
 * Deletes temp data for every slot when ClearAll is set, otherwise only for SaveSlotId. It then
 * has the scene reapply activation from the data that remains.
 */
using Zenject;

public class ClearLevelSQLData : NodeCompleteAction
{
    [Inject] private SQLHandler _sh;
    [Inject] private GameSceneManager _gsm;
    public bool ClearAll;
    public int SaveSlotId;
    public override string GetTypeName() => "数据相关/清除关卡数据";
    public override void OnComplete()
    {
        if (ClearAll)
            _sh.DeleteAllTempData();
        else _sh.DeleteTempData(SaveSlotId);
        _gsm.ReSetActivation();
        FinishActing = true;
    }
}
