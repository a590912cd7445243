// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name { get { return this.objectName; } set { this.objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && this.destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return this.name + " (" + this.GetType().FullName + ")"; }

        public static void Destroy(Object obj) { EngineHost.ScheduleDestroy(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, Tuple.Create(position, rotation));
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return this.owner; } }
        public Transform transform { get { return this.owner.transform; } }
        public override string name { get { return this.owner.name; } set { this.owner.name = value; } }
        public T GetComponent<T>() { return this.owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return this.owner.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return this.owner.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return this.enabledValue; }
            set
            {
                if (this.enabledValue == value) return;
                this.enabledValue = value;
                EngineHost.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return this.enabledValue && this.owner.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!this.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + this.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { routine = routine, owner = this };
            EngineHost.coroutines.Add(coroutine);
            EngineHost.Advance(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) { if (coroutine != null) coroutine.done = true; }
        public void StopAllCoroutines() { foreach (var c in EngineHost.coroutines) if (c.owner == (object)this) c.done = true; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal float resumeAt;
        internal int steppedFrame = -1;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeValue = true;
        internal bool isPrefab;
        private Transform transformValue;

        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            this.transformValue = new Transform();
            this.Attach(this.transformValue);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get { return this.transformValue; } }
        public bool activeSelf { get { return this.activeValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!this.activeValue || this.destroyed) return false;
                var parent = this.transformValue.parent;
                return parent == null ? !this.isPrefab : parent.gameObject.activeInHierarchy;
            }
        }

        internal bool InScene
        {
            get
            {
                var root = this.transformValue.root.gameObject;
                return !root.isPrefab && !this.destroyed;
            }
        }

        internal void Attach(Component component) { component.owner = this; this.components.Add(component); }

        public void SetActive(bool value)
        {
            if (this.activeValue == value) return;
            bool was = this.activeInHierarchy;
            this.activeValue = value;
            EngineHost.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)this.AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                var rect = new RectTransform();
                rect.owner = this;
                this.transformValue.MoveTo(rect);
                this.components[this.components.IndexOf(this.transformValue)] = rect;
                this.transformValue = rect;
                return rect;
            }
            var component = (Component)Activator.CreateInstance(type, true);
            this.Attach(component);
            EngineHost.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (var c in this.components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>() { return this.components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            var all = this.GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Components of type T on this object and its active children, depth first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var result = new List<T>();
            this.Collect(result);
            return result.ToArray();
        }

        private void Collect<T>(List<T> result)
        {
            if (!this.activeValue) return;
            result.AddRange(this.GetComponents<T>());
            foreach (var child in this.transformValue.children) child.gameObject.Collect(result);
        }

        public static GameObject Find(string name)
        {
            foreach (var go in EngineHost.objects) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
