/*
 * A two-choice panel that stays across scene loads. It registers with MessageManager on Awake and
 * drops itself on destroy. ShowMessage fills the question and both button titles and opens the
 * panel. Each choice runs its own action, if it has one, and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

//二选一消息框，从开始场景起一直存在
public class TwoChoiceMessagePanel : MonoBehaviour, ITwoChoiceMessageHandler
{
    [Inject] private MessageManager _mm;
    public GameObject Panel;
    public Text MessageText;
    public Text ChoiceAText;
    public Text ChoiceBText;
    MessageManager.TwoChoiceMessage message;
    bool showing;
    bool finish;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _mm.SetCurrentTwoChoiceMessageHandler(this);
    }

    void OnDestroy()
    {
        _mm.DropCurrentTwoChoiceMessageHandler(this);
    }

    public bool IsShowing() => showing;
    public bool IsFinish() => finish;

    public void ShowMessage(MessageManager.TwoChoiceMessage message)
    {
        this.message = message;
        MessageText.text = message.Message;
        ChoiceAText.text = message.ChoiceATitle;
        ChoiceBText.text = message.ChoiceBTitle;
        showing = true;
        finish = false;
        Panel.SetActive(true);
    }

    public void ChoiceA()
    {
        message.ChoiceAAction?.Invoke();
        Close();
    }

    public void ChoiceB()
    {
        message.ChoiceBAction?.Invoke();
        Close();
    }

    /// <summary>
    /// Shared by both choices and run after the chosen action, so the panel closes and finish
    /// becomes true even when the action is null.
    /// </summary>
    void Close()
    {
        Panel.SetActive(false);
        showing = false;
        finish = true;
    }
}
