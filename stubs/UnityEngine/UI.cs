// Stand-in for the Unity engine (UnityEngine.UI and the UI module of UnityEngine): canvases, graphics, buttons.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        // Interactable, and no enabled CanvasGroup above it turns interaction or clicks off.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            foreach (var g in GetComponentsInParent<CanvasGroup>())
                if (g.enabled && (!g.interactable || !g.blocksRaycasts)) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // Host helper (a click): invokes onClick when the button is active, enabled and interactable.
        public bool Press()
        {
            if (!enabled || !gameObject.activeInHierarchy || !IsInteractable()) return false;
            onClick.Invoke();
            return true;
        }
    }
}
