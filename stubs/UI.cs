// Stand-in for the Unity engine's UI: UnityEngine.Canvas and CanvasGroup, and in UnityEngine.UI
// Graphic, Image, Text and Button (with its onClick event). Nothing is drawn; these keep their state.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed partial class Canvas : Behaviour
    {
    }

    public sealed partial class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public partial class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public partial class Text : Graphic
    {
        [SerializeField] string m_Text = string.Empty;

        /// <summary>
        /// Stores null as given, unlike Unity, where setting null leaves an empty string.
        /// </summary>
        public virtual string text { get { return m_Text; } set { m_Text = value; } }
    }

    public partial class Button : MonoBehaviour
    {
        [Serializable]
        public partial class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] bool m_Interactable = true;
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ButtonClickedEvent onClick { get { return m_OnClick; } }
    }
}
