// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events) and
// TextMesh Pro: the components hold their values and fire their events; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Clone();
    }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
        internal override UnityEventBase Clone() { return new UnityEvent { listeners = new List<UnityAction>(listeners) }; }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
        internal override UnityEventBase Clone() { return new UnityEvent<T0> { listeners = new List<UnityAction<T0>>(listeners) }; }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }
        public bool sendNavigationEvents = true;
        /// <summary>
        /// This is always false, while in Unity it is true while SetSelectedGameObject is running.
        /// That call in Unity also sends deselect and select events, which this one does not.
        /// </summary>
        public bool alreadySelecting { get { return false; } }
        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        private void OnEnable() { current = this; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class GraphicRaycaster : UIBehaviour { }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        [SerializeField] private float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(wholeNumbers ? Mathf.Round(value) : value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Toggle : Selectable
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        [SerializeField] private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value == m_IsOn) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public string text = "";
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
    }

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition = 1f;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}

namespace TMPro
{
    using UnityEngine.UI;

    public enum FontStyles { Normal = 0, Underline = 4 }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_Text : Graphic
    {
        public FontStyles fontStyle;
        public int maxVisibleCharacters = 99999;
        public string text = "";

        /// <summary>
        /// This counts every character of the raw string, tags included, while TextMesh Pro counts
        /// the characters left after parsing rich text tags, once the text is laid out.
        /// </summary>
        public TMP_TextInfo textInfo { get { return new TMP_TextInfo { characterCount = text.Length }; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
