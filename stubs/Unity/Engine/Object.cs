// Stand-in for UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy,
// DontDestroyOnLoad and the Find functions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        readonly int m_InstanceId = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override int GetHashCode() => m_InstanceId;
        public override bool Equals(object other) => other is Object o ? this == o : (other == null && m_Destroyed);

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) { Player.After(t, () => Destroy(obj)); return; }
            Player.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Player.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Moves the root of whatever object is given, with every descendant, into the kept
            // scene; Unity warns when the object is not a root or a component on one.
            go.transform.root.gameObject.m_Scene = Scene.DontDestroy;
            foreach (var t in go.transform.root.SelfAndDescendants()) t.gameObject.m_Scene = Scene.DontDestroy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        /// <summary>
        /// worldPositionStays is ignored: the copy always keeps its local position, rotation and
        /// scale under the parent, as Unity does only when it is false.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var c = (T)Clone(original, null, false);
            var t = (c as GameObject)?.transform ?? (c as Component)?.transform;
            // Position and rotation are set after Clone has already sent Awake and OnEnable, so
            // those see the original's values, while Unity places the copy before Awake.
            if (t != null) { t.position = position; t.rotation = rotation; }
            return c;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var c = (T)Clone(original, parent, false);
            var t = (c as GameObject)?.transform ?? (c as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return c;
        }
        public static Object Instantiate(Object original) => Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false);

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return Cloner.CloneGameObject(go, parent);
            if (original is Component c)
            {
                var copy = Cloner.CloneGameObject(c.gameObject, parent);
                int index = c.gameObject.m_Components.IndexOf(c);
                return copy.m_Components[index];
            }
            var o = (Object)Activator.CreateInstance(original.GetType(), true);
            Cloner.CopyFields(original, o, new Dictionary<Object, Object>());
            o.name = original.name + "(Clone)";
            return o;
        }

        // Find functions: active objects of the loaded scenes, as Unity finds them.
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindAll<T>(includeInactive).FirstOrDefault();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll<T>(false).ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => FindAll<T>(includeInactive).ToArray();
        public static Object FindObjectOfType(Type type) => FindAll<Object>(false).FirstOrDefault(type.IsInstanceOfType);

        static IEnumerable<T> FindAll<T>(bool includeInactive) where T : Object
        {
            foreach (var go in Player.SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T tg) yield return tg;
                foreach (var c in go.m_Components)
                    if (c is T tc && !c.m_Destroyed && (includeInactive || !(c is Behaviour b) || b.enabled)) yield return tc;
            }
        }
    }

    /// <summary>Copies GameObjects with their children and components as Instantiate does: the
    /// serialized fields (public or [SerializeField]) are copied, references inside the copied
    /// hierarchy point at the copy.</summary>
    static class Cloner
    {
        public static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CopyHierarchy(original, map);
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
                else if (pair.Key is Transform st) CopyTransform(st, (Transform)pair.Value);
            copy.name = original.name + "(Clone)";
            copy.m_IsAsset = false;
            copy.transform.m_Parent = null;
            Player.Register(copy);
            if (parent != null) copy.transform.SetParent(parent, false);
            Player.Awaken(copy);
            return copy;
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.m_Children)
            {
                var cc = CopyHierarchy(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.m_LocalPosition = s.m_LocalPosition; d.m_LocalRotation = s.m_LocalRotation; d.m_LocalScale = s.m_LocalScale;
            if (s is RectTransform rs && d is RectTransform rd)
            { rd.anchoredPosition = rs.anchoredPosition; rd.sizeDelta = rs.sizeDelta; rd.pivot = rs.pivot; }
        }

        public static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFieldCache.SerializedFields(src.GetType()))
            {
                // UnityEvent fields are not copied, so the copy keeps what its constructor set,
                // whereas Unity copies their persistent listeners.
                if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(dst, Remap(f.GetValue(src), map));
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return !ReferenceEquals(o, null) && map.TryGetValue(o, out var m) ? m : v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(Remap(e, map));
                return nl;
            }
            // Any other value, such as an instance of a plain serializable class, even inside a
            // copied list, is shared by reference between original and copy, whereas Unity copies
            // serializable classes by value.
            return v;
        }
    }

    static class SerializedFieldCache
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The instance fields that Unity serializes: public or [SerializeField], not
        /// [NonSerialized], not readonly, declared on the type or its bases.</summary>
        public static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly)
                            list.Add(f);
                return s_Cache[type] = list.ToArray();
            }
        }
    }
}
