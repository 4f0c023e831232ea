/*
 * Deletes all stored data through SQLHandler, then has GameSceneManager reapply ID-driven
 * activation so the scene matches the wiped data.
 */
using Zenject;

public class ClearAllSQLData : NodeCompleteAction
{
    [Inject] private SQLHandler _sh;
    [Inject] private GameSceneManager _gsm;
    public override string GetTypeName() => "数据相关/清除所有数据";
    public override void OnComplete()
    {
            _sh.DeleteAllData();
        _gsm.ReSetActivation();//重新设定当前场景中会发生ID改变的物体
        FinishActing = true;
    }
}
