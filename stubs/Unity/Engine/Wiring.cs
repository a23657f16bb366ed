// Stand-in for the part of a Unity scene file that joins objects: after a scene's objects are
// made, each null public or [SerializeField] field of a project component whose type is an engine
// or project component (or a GameObject, or an asset such as a sprite) is filled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    static class Wiring
    {
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        public static void Wire(List<GameObject> sceneObjects)
        {
            // What the table built: engine components here may be shared by reference only when
            // the scene holds exactly one of the type.
            var built = sceneObjects.SelectMany(g => g.m_Components).ToList();
            var done = new HashSet<Component>();
            var prefabs = new HashSet<GameObject>();
            while (true)
            {
                var todo = Player.SceneObjects().Where(g => g.m_Scene.handle == Player.s_ActiveScene.handle)
                    .SelectMany(g => g.m_Components).Where(c => !done.Contains(c) && IsProject(c.GetType())).ToList();
                if (todo.Count == 0) break;
                foreach (var c in todo)
                {
                    done.Add(c);
                    WireComponent(c, built, prefabs);
                }
            }
            // Prefabs that the scene references are joined within themselves.
            var seen = new HashSet<GameObject>();
            while (prefabs.Count > 0)
            {
                var p = prefabs.First(); prefabs.Remove(p);
                if (!seen.Add(p)) continue;
                var inside = p.transform.SelfAndDescendants().SelectMany(t => t.gameObject.m_Components).ToList();
                foreach (var c in inside.Where(c => IsProject(c.GetType())).ToList()) WireComponent(c, inside, prefabs);
            }
        }

        static bool IsProject(Type t) => t.Assembly != s_Engine && typeof(MonoBehaviour).IsAssignableFrom(t);

        static void WireComponent(Component holder, List<Component> pool, HashSet<GameObject> prefabs)
        {
            bool asset = holder.gameObject.m_IsAsset;
            foreach (var f in SerializedFieldCache.SerializedFields(holder.GetType()))
            {
                var ft = f.FieldType;
                var value = f.GetValue(holder);
                if (value is GameObject g0 && g0.m_IsAsset) { prefabs.Add(g0); continue; }
                if (value is Component c0 && c0.gameObject != null && c0.gameObject.m_IsAsset) { prefabs.Add(c0.gameObject); continue; }
                if (value is IEnumerable seq && !(value is string))
                {
                    foreach (var e in seq)
                        if (e is GameObject ge && ge.m_IsAsset) prefabs.Add(ge);
                        else if (e is Component ce && ce.gameObject != null && ce.gameObject.m_IsAsset) prefabs.Add(ce.gameObject);
                }
                if (value is Object o && o) continue;
                if (ft.IsArray && value == null && IsSerializable(ft.GetElementType())) { f.SetValue(holder, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && value == null) { f.SetValue(holder, Activator.CreateInstance(ft)); continue; }
                if (value != null && !(value is Object)) continue;
                var fill = Fill(holder, f.Name, ft, pool, asset);
                if (fill != null) f.SetValue(holder, fill);
            }
        }

        static bool IsSerializable(Type t) => t.IsPrimitive || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false) || t.IsEnum || t.IsValueType;

        static object Fill(Component holder, string fieldName, Type ft, List<Component> pool, bool asset)
        {
            // Unity leaves an unassigned reference field null; here a GameObject or Transform
            // field always gets a new child named after the field. A component field that finds no
            // single match may get a new component added on such a child at the end of this
            // method.
            if (ft == typeof(GameObject)) return Child(holder, fieldName).gameObject;
            if (ft == typeof(Transform) || ft == typeof(RectTransform)) return Child(holder, fieldName);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract) return null;
                if (!asset)
                {
                    var candidates = IsProject(ft)
                        ? Player.SceneObjects().Where(g => g.m_Scene.handle == Player.s_ActiveScene.handle).SelectMany(g => g.m_Components).Where(ft.IsInstanceOfType).Distinct().ToList()
                        : pool.Where(ft.IsInstanceOfType).ToList();
                    if (candidates.Count == 1) return candidates[0];
                    if (candidates.Count > 1 && IsProject(ft)) return null;
                }
                else
                {
                    var inside = pool.Where(ft.IsInstanceOfType).ToList();
                    if (inside.Count == 1) return inside[0];
                    // A prefab points only within itself: a project component that it doesn't hold
                    // is set by the code that makes its copies.
                    if (IsProject(ft)) return null;
                }
                return Child(holder, fieldName).gameObject.AddComponent(ft);
            }
            if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && Assets.IsPlaceholder(ft))
                return Assets.Placeholder(ft, fieldName);
            return null;
        }

        static Transform Child(Component holder, string name)
        {
            var go = new GameObject(name, false) { m_IsAsset = holder.gameObject.m_IsAsset };
            go.m_Scene = holder.gameObject.m_Scene;
            go.transform.m_Parent = holder.transform;
            holder.transform.m_Children.Add(go.transform);
            return go.transform;
        }
    }
}
