/*
 * A panel that stays across scene loads. It registers itself with MessageManager on Awake and
 * drops itself on destroy. ShowMessage fills the image and text, opens the panel and clears
 * finish. Click runs the message's action, then hides the panel and marks it finished, so showing
 * and finish are never both true after either call.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

//图片消息框，从开始场景起一直存在
public class ImageMessagePanel : MonoBehaviour, IImageMessageHandler
{
    [Inject] private MessageManager _mm;
    public GameObject Panel;
    public Image MessageImage;
    public Text MessageText;
    MessageManager.ImageMessage message;
    bool showing;
    bool finish;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        _mm.SetCurrentImageMessageHandler(this);
    }

    void OnDestroy()
    {
        _mm.DropCurrentImageMessageHandler(this);
    }

    public bool IsShowing() => showing;
    public bool IsFinish() => finish;

    public void ShowMessage(MessageManager.ImageMessage message)
    {
        this.message = message;
        MessageImage.sprite = message.sprite;
        MessageText.text = message.Message;
        showing = true;
        finish = false;
        Panel.SetActive(true);
    }

    public void Click()
    {
        message.ClickAction?.Invoke();
        Panel.SetActive(false);
        showing = false;
        finish = true;
    }
}
