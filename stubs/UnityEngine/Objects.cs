// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, Behaviour and
// MonoBehaviour. Unity can't run here; this keeps the same objects, hierarchy and lifecycle rules
// that the game's scripts rely on, and nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string ownName = "";
        public virtual string name { get => ownName; set => ownName = value; }

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object o) { if (o) Engine.toDestroy.Add(o); }
        /// <summary>
        /// Unity keeps only a root object, or a component on one, and warns for anything else; this
        /// stub instead marks the root of whatever tree the object sits in.
        /// </summary>
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? (o as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keptOnLoad = true;
        }
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Instantiate(original, parent, true, position, rotation);

        static T Instantiate<T>(T original, Transform parent, bool place, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Engine.suspended++;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (parent) copy.transform.SetParent(parent, false);
            if (place) { copy.transform.position = position; copy.transform.rotation = rotation; }
            Engine.suspended--;
            Engine.Refresh(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer };
            go.activeSelf = src.activeSelf;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            var rt = (RectTransform)go.transform; var srt = (RectTransform)src.transform;
            rt.anchoredPosition = srt.anchoredPosition; rt.sizeDelta = srt.sizeDelta;
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.components.Where(c => !(c is Transform)))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in src.transform)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        // Copies what Unity's serializer would: every field of the engine's own components, and the
        // public or [SerializeField] fields of scripts, so a copied script wakes anew. References into
        // the copied tree point at the copies.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).ownEnabled = b.ownEnabled;
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields of any type are copied here, even those marked
                    // [System.NonSerialized], which Unity's serializer skips. Only arrays are
                    // cloned, so a List field ends up shared by the original and the copy, whereas
                    // in Unity the copy gets its own list.
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && !(o is null) && map.TryGetValue(o, out var mapped)) return mapped;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool keptOnLoad, isPrefab;
        internal bool activeSelfField = true;
        public Transform transform { get; }
        public int layer;
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new RectTransform());
            Engine.roots.Add(this);
        }

        public bool activeSelf { get => activeSelfField; internal set => activeSelfField = value; }
        public bool activeInHierarchy => !destroyed && activeSelfField && (transform.parent is null ? !isPrefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            activeSelfField = value;
            Engine.Refresh(this);
        }

        internal Component Attach(Component c) { c.gameObject = this; components.Add(c); return c; }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = (T)Attach(new T());
            Engine.FillNulls(c);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() =>
            Engine.Walk(this).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        /// <summary>Finds an active object by name, or by a slash path from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/', 2);
                foreach (var r in Engine.roots.ToList())
                {
                    if (r.destroyed || r.name != parts[0]) continue;
                    var t = r.transform.Find(parts[1]);
                    if (t && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// The options argument is ignored, so RequireReceiver does not turn a missing method into
        /// an error as it does in Unity.
        /// </summary>
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (var mb in GetComponents<MonoBehaviour>()) Engine.Call(mb, method, value);
        }
        public override string ToString() => name;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public override string ToString() => $"{name} ({GetType().Name})";
    }

    public class Behaviour : Component
    {
        internal bool ownEnabled = true;
        public bool enabled
        {
            get => ownEnabled;
            set { if (ownEnabled == value) return; ownEnabled = value; Engine.Refresh(gameObject); }
        }
        public bool isActiveAndEnabled => ownEnabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (destroyed || !gameObject.activeInHierarchy) return null;
            var c = new Coroutine { owner = this, routine = routine };
            Engine.Advance(c);
            return c;
        }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == (object)this) c.done = true; }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentField;
        /// <summary>
        /// localPosition and localScale are plain fields here, so changing one coordinate in place
        /// compiles and takes effect, which Unity's properties don't allow.
        /// </summary>
        public Vector3 localPosition;
        Quaternion localRot = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation { get => localRot; set => localRot = value.Fixed(); }

        public Transform parent { get => parentField; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            if (parentField is null) Engine.roots.Remove(gameObject); else parentField.children.Remove(this);
            parentField = p;
            if (p is null) Engine.roots.Add(gameObject); else p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p is null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            Engine.Refresh(gameObject);
        }
        public Transform root => parentField is null ? this : parentField.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>Finds a child, active or not, by name or by a slash path.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public Vector3 position
        {
            get => parentField is null ? localPosition : parentField.TransformPoint(localPosition);
            set => localPosition = parentField is null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField is null ? localRot : parentField.rotation * localRot;
            set => localRotation = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 lossyScale => parentField is null ? localScale : Vector3.Scale(parentField.lossyScale, localScale);
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + TransformVector(p);
        /// <summary>
        /// Unity applies each level's scale and rotation in turn, but this stub scales by
        /// lossyScale and then turns by the world rotation. Results therefore differ once a
        /// non-uniformly scaled ancestor sits above a rotation.
        /// </summary>
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);
        public Vector3 TransformDirection(Vector3 v) => rotation * v;
        public Vector3 InverseTransformVector(Vector3 v)
        {
            var l = Quaternion.Inverse(rotation) * v; var s = lossyScale;
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }
        public Vector3 InverseTransformPoint(Vector3 p) => InverseTransformVector(p - position);
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public void LookAt(Vector3 target) { if ((target - position).sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(target - position); }
    }

    /// <summary>Every Transform is a RectTransform here, as UI and world objects share one type.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int queuedFrame;
        internal float resumeAt;
        internal bool done;
    }
    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
