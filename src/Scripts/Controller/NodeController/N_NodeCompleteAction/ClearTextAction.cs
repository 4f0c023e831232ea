/*
 * Sets every listed UI Text and TextMeshPro text to an empty string, then finishes at once. Both
 * lists are iterated, so neither may be null.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClearTextAction : NodeCompleteAction
{
    public List<Text> text;
    public List<TMP_Text> tmpText;
    public override string GetTypeName() => "密码相关/清空文字";
    public override void OnComplete()
    {
        foreach (var item in text)
        {
            item.text = String.Empty;
        }
        foreach (var item in tmpText)
        {
            item.text = String.Empty;
        }
        FinishActing = true;
    }
}
