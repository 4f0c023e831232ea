// Stand-in for TextMesh Pro (TMPro): the text component base with its text.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : MonoBehaviour
    {
        string m_text = string.Empty;
        public string text { get => m_text; set => m_text = value ?? string.Empty; }
    }
}
