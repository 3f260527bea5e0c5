// Stand-in for UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI: events with
// persistent (prefab-wired) and runtime listeners, and the UI components the game uses. No layout, no drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        readonly List<(Object target, string method)> persistent = new List<(Object, string)>();

        internal void AddPersistentListener(Object target, string method) => persistent.Add((target, method));

        internal UnityEventBase Clone(Dictionary<object, object> map)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (target, method) in persistent)
            {
                e.persistent.Add((map.TryGetValue(target, out var t) ? (Object)t : target, method));
            }
            return e;
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (var (target, method) in persistent.ToArray())
            {
                if (!target) continue;
                // Matches a persistent listener by name and a parameter count no larger than the
                // event's, taking the first public method and passing that many leading arguments;
                // Unity resolves the stored method by name and argument types.
                var mi = target.GetType().GetMethods().First(m => m.Name == method && m.GetParameters().Length <= args.Length);
                mi.Invoke(target, args.Take(mi.GetParameters().Length).ToArray());
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (var call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var call in calls.ToArray()) call(arg0);
        }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> calls = new List<UnityAction<T0, T1>>();
        public void AddListener(UnityAction<T0, T1> call) => calls.Add(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(arg0, arg1);
            foreach (var call in calls.ToArray()) call(arg0, arg1);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        static readonly Material defaultGraphicMaterial = new Material { name = "Default UI Material" };
        Material m_Material;
        public Color color { get; set; } = Color.white;
        public Material defaultMaterial => defaultGraphicMaterial;
        public Material material { get { return m_Material ?? defaultMaterial; } set { m_Material = value; } }
    }

    public class Image : Graphic
    {
        Sprite m_OverrideSprite;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return m_OverrideSprite ?? sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get; set; } = 1;
    }

    public class Text : Graphic
    {
        [SerializeField]
        protected string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value; } }
        public int fontSize { get; set; } = 14;
    }

    [RequireComponent(typeof(Image))]
    public class Selectable : UIBehaviour
    {
        /// <summary>
        /// Reads the Image on this object and cannot be set; Unity's Selectable returns its target
        /// graphic as an Image, which may sit on another object, and has a setter.
        /// </summary>
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
