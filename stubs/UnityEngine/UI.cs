// Stand-in for UnityEngine.UI and UnityEngine.Events: the widgets' state and their events, nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();

        /// <summary>A copy whose listeners are passed through map (used when a tree is cloned).</summary>
        internal UnityEventBase Copy(Func<Delegate, Delegate> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.listeners = listeners.Select(map).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToList()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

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
        public float fillAmount = 1;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class ToggleGroup : Behaviour { }

    /// <summary>Setting a new isOn fires onValueChanged.</summary>
    public class Toggle : Behaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>The typed text, shown through its text component.</summary>
    public class InputField : Behaviour
    {
        public Text textComponent;
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                if (textComponent) textComponent.text = m_Text;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            // Returns every live root object, including ones marked DontDestroyOnLoad. Unity keeps
            // those in a separate scene, not in the active one.
            return Engine.objects.Where(g => g.transform.parent == null && !g.destroyed).ToArray();
        }
    }

    /// <summary>LoadScene runs at the end of the frame: all but DontDestroyOnLoad objects go, and the host's builder runs again.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.sceneToLoad = sceneBuildIndex; }
        /// <summary>
        /// Always build index 0 here, whereas Unity gives the index of the scene actually loaded.
        /// </summary>
        public static Scene GetActiveScene() { return new Scene { buildIndex = 0 }; }
    }
}
