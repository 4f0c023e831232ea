using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

//对话框：每次点击显示下一句，最后一句后关闭并执行回调
public class TalkPanel : MonoBehaviour, ITalkManager
{
    public Text TalkText;
    TalkInfoBase talk;
    IObservable<Unit> callback;
    int lineIndex;

    public void ShowTalk(TalkInfoBase talk, IObservable<Unit> callback)
    {
        this.talk = talk;
        this.callback = callback;
        lineIndex = 0;
        // An empty Lines list throws here.
        TalkText.text = talk.Lines[0];
        gameObject.SetActive(true);
    }

    public void Click()
    {
        lineIndex++;
        if (lineIndex < talk.Lines.Count)
        {
            TalkText.text = talk.Lines[lineIndex];
            return;
        }
        gameObject.SetActive(false);
        // A null callback only closes the panel.
        callback?.Subscribe();
    }
}
