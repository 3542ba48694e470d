// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform,
// MonoBehaviour): only the members that src/ and the player call, with the messages sent as
// Unity sends them. The engine itself is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name;
        internal bool m_Destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return this == other as Object;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once in this stub, OnDestroy included; Unity defers the
            // actual destroy until after the current Update loop, so the object still reads as
            // non-null until then.
            if (obj is GameObject go)
                go.DestroyNow();
            else if (obj is Component c)
                c.gameObject.RemoveComponent(c);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null)
                go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = source.CloneTree(parent, map);
            foreach (Component comp in copy.AllComponentsInTree())
                comp.RemapReferences(map);
            foreach (Component comp in copy.AllComponentsInTree())
                Engine.Added(comp);
            return original is Component ? (T)map[original] : copy as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_KeepOnLoad;
        internal bool m_IsAsset;
        private bool m_Active = true;
        private bool m_Destroying;

        public GameObject(string name)
        {
            this.name = name;
            // Every object starts with a RectTransform here, while Unity gives a plain Transform
            // to objects that are not built for UI.
            m_Components.Add(new RectTransform { m_GameObject = this });
            Engine.s_Objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get { return m_Active && (ReferenceEquals(transform.parent, null) || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes: unlike Unity, no OnEnable, OnDisable or first Awake is sent,
            // and the object's coroutines keep running.
            m_Active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component comp = (Component)Activator.CreateInstance(type);
            comp.m_GameObject = this;
            m_Components.Add(comp);
            Engine.Added(comp);
            return comp;
        }

        public T GetComponent<T>() where T : class
        {
            return GetComponent(typeof(T)) as T;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component comp in m_Components)
            {
                if (type.IsInstanceOfType(comp))
                    return comp;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : class
        {
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.m_Children)
            {
                if (!child.gameObject.activeSelf)
                    continue;
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.s_Objects)
            {
                if (go.name == name && !go.m_Destroyed && go.activeInHierarchy)
                    return go;
            }
            return null;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component comp in m_Components.ToArray())
            {
                if (m_Destroyed)
                    break;
                received |= Engine.Send(comp, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal void RemoveComponent(Component comp)
        {
            if (comp.m_Destroyed)
                return;
            comp.m_Destroyed = true;
            Engine.Send(comp, "OnDisable", null);
            Engine.Send(comp, "OnDestroy", null);
            m_Components.Remove(comp);
        }

        internal void DestroyNow()
        {
            if (m_Destroying || m_Destroyed)
                return;
            m_Destroying = true;
            foreach (Transform child in transform.m_Children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component comp in m_Components.ToArray())
            {
                if (comp is MonoBehaviour)
                {
                    Engine.Send(comp, "OnDisable", null);
                    Engine.Send(comp, "OnDestroy", null);
                }
            }
            foreach (Component comp in m_Components)
                comp.m_Destroyed = true;
            m_Destroyed = true;
            transform.parent = null;
            Engine.s_Objects.Remove(this);
        }

        internal GameObject CloneTree(Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name; Unity appends "(Clone)" to the name of an
            // instantiated object.
            GameObject copy = new GameObject(name);
            copy.m_Active = m_Active;
            map[this] = copy;
            map[transform] = copy.transform;
            RectTransform from = (RectTransform)transform;
            RectTransform to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            to.parent = parent;
            for (int i = 1; i < m_Components.Count; i++)
            {
                Component comp = m_Components[i].CloneFor(copy);
                copy.m_Components.Add(comp);
                map[m_Components[i]] = comp;
            }
            foreach (Transform child in transform.m_Children)
                child.gameObject.CloneTree(copy.transform, map);
            return copy;
        }

        internal IEnumerable<Component> AllComponentsInTree()
        {
            foreach (Component comp in m_Components.ToArray())
                yield return comp;
            foreach (Transform child in transform.m_Children.ToArray())
            {
                foreach (Component comp in child.gameObject.AllComponentsInTree())
                    yield return comp;
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.transform; }
        }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return m_GameObject.GetComponent<T>();
        }

        internal Component CloneFor(GameObject owner)
        {
            // The memberwise copy carries every field, private unserialized ones too, and shares
            // lists and other reference fields with the original; Unity copies only serialized
            // data and gives serialized lists their own copies.
            Component copy = (Component)MemberwiseClone();
            copy.m_GameObject = owner;
            copy.m_Awoken = false;
            copy.m_Started = false;
            return copy;
        }

        // Fields that point into the copied hierarchy point at the copies; events keep only their
        // persistent calls, pointed the same way, as Unity copies only serialized data.
        internal void RemapReferences(Dictionary<Object, Object> map)
        {
            for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value is Object obj && map.TryGetValue(obj, out Object mapped))
                        field.SetValue(this, mapped);
                    else if (value is Events.UnityEventBase)
                        field.SetValue(this, CopyEvent(value, field.FieldType, map));
                }
            }
        }

        private static object CopyEvent(object value, Type type, Dictionary<Object, Object> map)
        {
            object copy = Activator.CreateInstance(type);
            if (value is Events.UnityEvent from)
            {
                foreach (Events.UnityAction call in from.m_PersistentCalls)
                {
                    object target = map.TryGetValue((Object)call.Target, out Object mapped) ? mapped : call.Target;
                    ((Events.UnityEvent)copy).m_PersistentCalls.Add((Events.UnityAction)Delegate.CreateDelegate(typeof(Events.UnityAction), target, call.Method));
                }
            }
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Transform m_Parent;

        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return m_Parent; }
            // The local position stays as it is; Unity's parent setter keeps the world position
            // instead and changes localPosition to match.
            set
            {
                if (!ReferenceEquals(m_Parent, null))
                    m_Parent.m_Children.Remove(this);
                m_Parent = value;
                if (!ReferenceEquals(value, null))
                    value.m_Children.Add(this);
            }
        }

        public Transform root
        {
            get { return ReferenceEquals(m_Parent, null) ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public Transform Find(string name)
        {
            // Only a direct child's exact name matches; Unity's Find also takes a path such as
            // "a/b" through nested children.
            foreach (Transform child in m_Children)
            {
                if (child.name == name)
                    return child;
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        // A stopped coroutine is dropped at its next step, as one whose owner is gone.
        public void StopCoroutine(Coroutine routine)
        {
            routine.m_Owner = null;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal float m_ResumeAt;
        internal int m_Frame;
    }

    public sealed class WaitForSeconds
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
