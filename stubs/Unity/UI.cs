// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems), written
// for this project: the components hold their values; clicks come from the host (UnityHost.Engine).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // A listener set in the inspector: a target, a method name and one fixed argument.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public int argumentKind;
        public int intArgument;
        public float floatArgument;
        public string stringArgument;
        public bool boolArgument;
        public Object objectArgument;

        internal void Invoke()
        {
            if (!target)
            {
                return;
            }
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name != methodName)
                {
                    continue;
                }
                ParameterInfo[] parameters = m.GetParameters();
                object[] args;
                if (parameters.Length == 0 && argumentKind == 0)
                {
                    args = null;
                }
                else if (parameters.Length == 1 && argumentKind != 0)
                {
                    args = new[] { Argument() };
                }
                else
                {
                    continue;
                }
                try
                {
                    m.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return;
            }
            Debug.LogError("No method " + methodName + " on " + target.GetType().Name);
        }

        object Argument()
        {
            switch (argumentKind)
            {
                case 1: return intArgument;
                case 2: return floatArgument;
                case 3: return stringArgument;
                case 4: return boolArgument;
                default: return objectArgument;
            }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string method, object argument)
        {
            PersistentCall call = new PersistentCall { target = target, methodName = method };
            if (argument is int i) { call.argumentKind = 1; call.intArgument = i; }
            else if (argument is float f) { call.argumentKind = 2; call.floatArgument = f; }
            else if (argument is string s) { call.argumentKind = 3; call.stringArgument = s; }
            else if (argument is bool b) { call.argumentKind = 4; call.boolArgument = b; }
            else if (argument is Object o) { call.argumentKind = 5; call.objectArgument = o; }
            m_PersistentCalls.Add(call);
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke();
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        // Only the listeners added from code; the persistent calls stay, as in Unity.
        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in listeners.ToArray())
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// An empty body: Unity's EventSystem dispatches pointer and keyboard input to the scene, but
    /// this stub dispatches nothing, and the host sends clicks itself.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
    }

    public class StandaloneInputModule : MonoBehaviour
    {
    }

    // The pointer events an object answers (the inspector's Pointer Down and Pointer Up entries);
    // the host sends them when it presses or releases the pointer on the object.
    public class EventTrigger : MonoBehaviour
    {
        public UnityEngine.Events.UnityEvent pointerDown = new UnityEngine.Events.UnityEvent();
        public UnityEngine.Events.UnityEvent pointerUp = new UnityEngine.Events.UnityEvent();
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField]
        float m_FillAmount = 1f;

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        public float minValue;
        public float maxValue = 1f;
        [SerializeField]
        float m_Value;

        // Setting the value clamps it.
        public float value
        {
            get { return m_Value; }
            // Unlike Unity's Slider, setting the value here fires no change event and applies no
            // whole-number rounding; it only clamps, so 1.5 with the default range of 0 to 1 reads
            // back as 1.
            set { m_Value = Mathf.Clamp(value, minValue, maxValue); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        /// <summary>
        /// A plain field here: in Unity, setting horizontalNormalizedPosition scrolls the content,
        /// while in this stub it moves nothing.
        /// </summary>
        public float horizontalNormalizedPosition;
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutGroup : MonoBehaviour
    {
        public TextAnchor childAlignment;
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public int constraintCount = 2;
    }

    public class Outline : MonoBehaviour
    {
    }

    /// <summary>
    /// Empty, unlike Unity's GraphicRaycaster, which finds the graphics under the pointer.
    /// </summary>
    public class GraphicRaycaster : MonoBehaviour
    {
    }
}
