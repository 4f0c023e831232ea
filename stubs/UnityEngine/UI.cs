// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events: UI components as plain state
// (colour, sprite, text, value), the pointer handler interfaces the host calls, UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Slider : MonoBehaviour
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Clamps to a fixed 0 to 1, where Unity's Slider clamps to its minValue and maxValue,
        /// which only default to those bounds.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, 0, 1); }
    }

    public class GraphicRaycaster : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler { }
    public interface IPointerExitHandler { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<UnityAction> calls = new List<UnityAction>();   // copied by Instantiate, targets remapped
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (var c in calls.ToArray()) c();
        }
    }
}
