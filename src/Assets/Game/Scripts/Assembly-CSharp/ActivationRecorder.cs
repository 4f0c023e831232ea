using Zenject;

//记录物体的激活状态
public class ActivationRecorder : MonoBehaviourWithID
{
    [Inject] private SQLHandler _sh;

    //物体进入场景时（注入后）按保存的状态设置
    void Awake() => CheckActivation();

    public void SetActive(bool active)
    {
        if (ID.IsUnique) _sh.SetSystemData(ID.ID, active);
        else _sh.SetTempData(ID.ID, active, ID.SaveSlotID);
        gameObject.SetActive(active);
    }

    //根据保存的状态设置物体，没有保存时不变
    public void CheckActivation()
    {
        var saved = ID.IsUnique ? _sh.GetSystemData<bool?>(ID.ID, null) : _sh.GetTempData<bool?>(ID.ID, null, ID.SaveSlotID);
        if (saved.HasValue) gameObject.SetActive(saved.Value);
    }
}
