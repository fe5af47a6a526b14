// Stand-in for UnityEngine.UI's selectables (Unity engine not rebuilt): Selectable, ColorBlock, Button (onClick, OnPointerClick), Slider (value, onValueChanged).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor;
        public Color disabledColor;

        // Unity's ColorBlock.defaultColorBlock (the colors read here)
        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock cb = new ColorBlock();
                cb.normalColor = new Color32(255, 255, 255, 255);
                cb.disabledColor = new Color32(200, 200, 200, 128);
                return cb;
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        public virtual bool IsInteractable()
        {
            return interactable;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // A click reaches onClick only on an active, enabled and interactable button
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue = 0f;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();
        float m_Value;

        // Clamped to [minValue, maxValue]; onValueChanged fires only when the value changes
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == v)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
