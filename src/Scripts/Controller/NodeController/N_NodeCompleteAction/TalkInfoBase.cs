/*
 * An asset holding a talk's lines in order; TalkPanel shows one per click.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "创建对话")]
public class TalkInfoBase : ScriptableObject
{
    public List<string> Lines;
}
