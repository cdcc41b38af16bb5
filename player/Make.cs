using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityHost;

namespace GamePlayer
{
    // Small helpers the scene builders share: a child with a component, a wired button, a label,
    // a private serialized field set, a blank placeholder sprite (no art came with the scripts).
    static class Make
    {
        public static GameObject Node(string name, Transform parent, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
        {
            return Node(name, parent, active).AddComponent<T>();
        }

        public static RectTransform Panel(string name, Transform parent, bool active = true)
        {
            GameObject go = Node(name, parent, active);
            go.AddComponent<Image>();
            return (RectTransform)go.transform;
        }

        public static Text Label(string name, Transform parent, string text = "", bool active = true)
        {
            Text label = Add<Text>(name, parent, active);
            label.text = text;
            return label;
        }

        public static Button Button(string name, Transform parent, Object target = null, string method = null, object argument = null)
        {
            GameObject go = Node(name, parent);
            Image image = go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            button.targetGraphic = image;
            if (target != null)
            {
                Wire(button, target, method, argument);
            }
            return button;
        }

        // As a listener set in the inspector: Instantiate points a copy's listener at the copy.
        public static void Wire(Button button, Object target, string method, object argument = null)
        {
            Engine.AddPersistentListener(button.onClick, target, method, argument);
        }

        // A button that switches one object off and another on.
        public static Button Switch(string name, Transform parent, GameObject off, GameObject on)
        {
            Button button = Button(name, parent, off, "SetActive", false);
            Wire(button, on, "SetActive", true);
            return button;
        }

        // What the inspector does for a private serialized field.
        public static void Set(Object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static Sprite Sprite(string name)
        {
            Texture2D texture = new Texture2D(4, 4);
            texture.name = name;
            return UnityEngine.Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero);
        }
    }
}
