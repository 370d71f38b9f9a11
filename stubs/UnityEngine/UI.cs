// Stand-in for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and TextMesh Pro (TMPro):
// components that hold their state (text, colour, sprite, fill, interactable, isOn, value...) and
// events that can be invoked; a vertical layout group places its children. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Holds the listeners a script adds and those the scene file wires (persistent:
    /// a method of a component, called with the event's argument when it takes one).</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> calls = new List<Delegate>();
        internal List<KeyValuePair<object, System.Reflection.MethodInfo>> persistent = new List<KeyValuePair<object, System.Reflection.MethodInfo>>();
        public void RemoveAllListeners() { calls.Clear(); }
        public int GetListenerCount() { return calls.Count; }

        /// <summary>The static argument of each persistent listener (null: it takes the event's).</summary>
        internal List<object> persistentArgs = new List<object>();

        internal void AddPersistent(object target, System.Reflection.MethodInfo method, object arg = null)
        {
            persistent.Add(new KeyValuePair<object, System.Reflection.MethodInfo>(target, method));
            persistentArgs.Add(arg);
        }

        protected void InvokePersistent(object[] args)
        {
            var all = persistent.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                var p = all[i];
                var ps = p.Value.GetParameters();
                object arg = i < persistentArgs.Count ? persistentArgs[i] : null;
                try { p.Value.Invoke(p.Key, ps.Length == 0 ? null : arg != null ? new[] { arg } : args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void Invoke() { InvokePersistent(new object[0]); foreach (UnityAction c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public static UIVertex simpleVert { get { return new UIVertex { color = new Color32(255, 255, 255, 255) }; } }
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        public int currentVertCount { get { return vertices.Count; } }
        public void AddUIVertexQuad(UIVertex[] verts) { vertices.AddRange(verts); }
        /// <summary>
        /// Unlike Unity, no mesh is filled; the collected vertices are only counted.
        /// </summary>
        public void FillMesh(Mesh mesh) { }
        public void Clear() { vertices.Clear(); }
        public void Dispose() { vertices.Clear(); }
    }

    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        Material mat;
        public virtual Material material { get { return mat ?? (mat = new Material { name = "Default UI Material" }); } set { mat = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        protected virtual void OnPopulateMesh(Mesh m) { }
        /// <summary>
        /// Does nothing here; in Unity it marks layout, vertices and material for rebuild.
        /// </summary>
        public virtual void SetAllDirty() { }
        /// <summary>
        /// Unity fades the CanvasRenderer's alpha over the duration and leaves color alone; here
        /// the alpha of color is set at once.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier;
        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray, colorMultiplier = 1 }; }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, whereas Unity's Button answers only the left button.
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool on;

        public bool isOn
        {
            get { return on; }
            // The group is ignored. Turning one toggle on leaves the others in its ToggleGroup as
            // they are, while in Unity the group switches them off.
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        float current;

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.RoundToInt(value) : value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }

        public float normalizedValue
        {
            get { return maxValue == minValue ? 0 : (value - minValue) / (maxValue - minValue); }
            set { this.value = minValue + (maxValue - minValue) * value; }
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        public float size = 0.2f;
        float current;

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public Scrollbar verticalScrollbar;
        public Scrollbar horizontalScrollbar;
        Vector2 normalized = new Vector2(0, 1);

        public Vector2 normalizedPosition
        {
            get { return normalized; }
            // Only the stored position changes; unlike Unity, the content is not moved. The event
            // fires on every set, even an unchanged one.
            set { normalized = value; onValueChanged.Invoke(value); }
        }

        public float verticalNormalizedPosition
        {
            get { return normalized.y; }
            set { normalizedPosition = new Vector2(normalized.x, value); }
        }

        public float horizontalNormalizedPosition
        {
            get { return normalized.x; }
            set { normalizedPosition = new Vector2(value, normalized.y); }
        }

        public void StopMovement() { }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnValidateInput onValidateInput;
        public int characterLimit;
        public Text textComponent;
        public Graphic placeholder;
        string current = "";

        public string text
        {
            get { return current; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }

        public bool isFocused { get; private set; }
        public void ActivateInputField() { isFocused = true; }
        public void DeactivateInputField() { isFocused = false; }

        /// <summary>What typing does: each character passes the validation, then the change event runs;
        /// the edit ends with onEndEdit.</summary>
        internal void Type(string typed)
        {
            isFocused = true;
            foreach (char ch in typed)
            {
                if (characterLimit > 0 && current.Length >= characterLimit) break;
                char c = onValidateInput != null ? onValidateInput(current, current.Length, ch) : ch;
                if (c == '\0') continue;
                current += c;
                onValueChanged.Invoke(current);
            }
            isFocused = false;
            onEndEdit.Invoke(current);
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int current;

        public int value
        {
            get { return current; }
            // Unlike Unity, the value is not clamped to the range of the options.
            set
            {
                if (value == current) return;
                current = value;
                onValueChanged.Invoke(current);
            }
        }

        public void ClearOptions() { options.Clear(); }
        public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); }
        /// <summary>
        /// Does nothing here; Unity updates the caption to show the selected option.
        /// </summary>
        public void RefreshShownValue() { }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    /// <summary>
    /// Holds its settings only; unlike Unity, it does not place its children in cells.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public int constraintCount = 2;
    }

    /// <summary>Lays its active children out top to bottom from the top of its rect (their heights plus spacing),
    /// centred, after each frame's Updates.</summary>
    public class VerticalLayoutGroup : LayoutGroup
    {
        public float spacing;

        /// <summary>
        /// Unlike Unity, there is no padding, child alignment or size control. Each child's own
        /// sizeDelta height is used, and children are centred horizontally rather than aligned to
        /// the upper left by default.
        /// </summary>
        void LateUpdate()
        {
            var rt = (RectTransform)transform;
            float y = rt.rect.yMax;
            foreach (Transform c in transform)
            {
                if (!c.gameObject.activeSelf) continue;
                var child = (RectTransform)c;
                child.localPosition = new Vector3(rt.rect.center.x, y - child.sizeDelta.y * (1 - child.pivot.y), child.localPosition.z);
                y -= child.sizeDelta.y + spacing;
            }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio = 1f;
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36f;
        public Color32 outlineColor;
        public virtual void SetText(string t) { text = t; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
