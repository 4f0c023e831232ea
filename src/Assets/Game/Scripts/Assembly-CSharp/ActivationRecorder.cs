/*
 * Keeps a GameObject's active state in SQLHandler data: system data when its ID is unique,
 * otherwise temporary data for its save slot. On injection it restores the saved state, falling
 * back to the state the object had when the level was built.
 */
using Zenject;

//记录物体的激活状态
public class ActivationRecorder : MonoBehaviourWithID
{
    [Inject] private SQLHandler _sh;
    private bool? _levelActive;   //关卡做成时的状态，没有保存时用它

    //物体进入场景时（注入时，激活与否）记下关卡的状态，再按保存的状态设置；再次注入时不重记
    [Inject]
    void OnInjected()
    {
        if (!_levelActive.HasValue) _levelActive = gameObject.activeSelf;
        CheckActivation();
    }

    public void SetActive(bool active)
    {
        if (ID.IsUnique) _sh.SetSystemData(ID.ID, active);
        else _sh.SetTempData(ID.ID, active, ID.SaveSlotID);
        gameObject.SetActive(active);
    }

    //根据保存的状态设置物体，没有保存时回到关卡的状态
    public void CheckActivation()
    {
        var saved = ID.IsUnique ? _sh.GetSystemData<bool?>(ID.ID, null) : _sh.GetTempData<bool?>(ID.ID, null, ID.SaveSlotID);
        gameObject.SetActive(saved ?? _levelActive.Value);
    }
}
