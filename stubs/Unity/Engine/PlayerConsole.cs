// The console of the engine stand-in, its screen: commands, one a line, that act on the active
// scene as a person would (click, hold, hover, drag, type, submit, toggle, key, network, wait,
// show, scene, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerConsole
    {
        /// <summary>Reads commands from standard input until "quit", the end of input, or the
        /// program quitting by itself.</summary>
        public static void RunStdin()
        {
            var reader = new Thread(() =>
            {
                string line;
                while (Player.Running && (line = System.Console.ReadLine()) != null)
                {
                    var output = Execute(line);
                    if (!string.IsNullOrEmpty(output)) System.Console.WriteLine(output);
                    if (line.Trim() == "quit") break;
                }
                if (Player.Running) Player.Run(Application.Quit);
            }) { IsBackground = true, Name = "console" };
            reader.Start();
            Player.WaitForExit();
        }

        /// <summary>Runs one command and answers what the screen shows for it.</summary>
        public static string Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string cmd = parts[0], arg = parts.Length > 1 ? parts[1] : "", rest = parts.Length > 2 ? parts[2] : "";
            try
            {
                switch (cmd)
                {
                    case "wait":
                        Thread.Sleep((int)(float.Parse(arg, CultureInfo.InvariantCulture) * 1000));
                        return "";
                    case "quit": Player.Run(Application.Quit); return "";
                    case "scene": return Player.Run(() => SceneManager.GetActiveScene().name);
                    case "show": return string.Join("\n", Player.Run(Show));
                    case "network":
                        Application.internetReachability = arg == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                        return "";
                    case "key":
                        if (!Enum.TryParse<KeyCode>(arg, true, out var key)) return "unknown key: " + arg;
                        Input.Press(key);
                        if (key == KeyCode.Return || key == KeyCode.KeypadEnter) Player.Run(SubmitSelected);
                        Thread.Sleep(50);
                        return "";
                    case "click": return Player.Run(() => Click(Find(arg), rest == "right" ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left));
                    case "hold":
                    {
                        var go = Player.Run(() => Find(arg));
                        PointerEventData ev = null;
                        var refused = Player.Run(() => Press(go, PointerEventData.InputButton.Left, out ev));
                        if (refused != null) return refused;
                        Thread.Sleep((int)(float.Parse(rest, CultureInfo.InvariantCulture) * 1000));
                        Player.Run(() => Release(ev));
                        return "";
                    }
                    case "drag": return Player.Run(() => Drag(Find(arg), Find(rest)));
                    case "hover": return Player.Run(() => Hover(Find(arg)));
                    case "type": return Player.Run(() => Type(Find(arg), parts.Length > 2 ? rest : ""));
                    case "submit": return Player.Run(() => Submit(Find(arg)));
                    case "toggle": return Player.Run(() => Toggle(Find(arg), rest == "on"));
                    default: return "unknown command: " + cmd;
                }
            }
            catch (ConsoleError e) { return e.Message; }
        }

        class ConsoleError : Exception { public ConsoleError(string m) : base(m) { } }

        static IEnumerable<GameObject> Visible() =>
            Player.SceneObjects().Where(g => g.m_Scene.handle == Player.s_ActiveScene.handle || g.m_Scene.handle == SceneManagement.Scene.DontDestroy.handle);

        /// <summary>By name, or by a path "Parent/child" where a name is not unique.</summary>
        public static GameObject Find(string name) => Player.Run(() => FindNow(name));

        static GameObject FindNow(string name)
        {
            var all = Visible().Where(g => g.name == name || g.transform.PathEndsWith(name)).ToList();
            if (all.Count == 0) throw new ConsoleError("no object named " + name);
            if (all.Count > 1) all = all.Where(g => g.activeInHierarchy).ToList();
            if (all.Count > 1) throw new ConsoleError(name + " is ambiguous: " + string.Join(", ", all.Select(g => g.transform.Path)));
            if (all.Count == 0) throw new ConsoleError(name + " is not active");
            return all[0];
        }

        static string Click(GameObject go, PointerEventData.InputButton button)
        {
            var refused = Press(go, button, out var ev);
            if (refused == null) Release(ev);
            return refused ?? "";
        }

        /// <summary>The pointer goes down on the object (or the nearest parent with handlers);
        /// null when it did, else why not.</summary>
        static string Press(GameObject go, PointerEventData.InputButton button, out PointerEventData ev)
        {
            ev = null;
            if (!go.activeInHierarchy) return go.name + " is not active";
            var target = Handler(go);
            if (target == null) return go.name + " has nothing to click";
            var sel = target.GetComponent<Selectable>();
            if (sel != null && !sel.IsInteractable()) return go.name + " is not interactable";
            ev = new PointerEventData(EventSystem.current) { button = button, pointerPress = target };
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(ev);
            return null;
        }

        /// <summary>The pointer comes up over the object it went down on: a click.</summary>
        static void Release(PointerEventData ev)
        {
            var target = ev.pointerPress;
            if (!target) return;
            foreach (var h in target.GetComponents<IPointerUpHandler>()) h.OnPointerUp(ev);
            var sel = target.GetComponent<Selectable>();
            if (sel != null) sel.Select();
            foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(ev);
        }

        static GameObject Handler(GameObject go)
        {
            while (go != null && !go.GetComponents<IEventSystemHandler>().Any()) go = go.transform.parent?.gameObject;
            return go;
        }

        static GameObject s_Hovered;

        /// <summary>The pointer leaves the object it was over and enters this one.</summary>
        static string Hover(GameObject go)
        {
            if (!go.activeInHierarchy) return go.name + " is not active";
            var ev = new PointerEventData(EventSystem.current);
            // Exit and enter go to the nearest handler only; Unity's input module also sends them
            // to each parent up to the common ancestor.
            if (s_Hovered) foreach (var h in s_Hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(ev);
            s_Hovered = Handler(go);
            if (s_Hovered == null) return go.name + " has nothing to point at";
            ev.pointerEnter = s_Hovered;
            foreach (var h in s_Hovered.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(ev);
            return "";
        }

        /// <summary>Drags an object onto another as a pointer does: the drag begins on the nearest
        /// object holding drag handlers, the drop goes to the target's nearest drop handler, then the
        /// drag ends.</summary>
        static string Drag(GameObject from, GameObject to)
        {
            if (!from.activeInHierarchy) return from.name + " is not active";
            if (!to.activeInHierarchy) return to.name + " is not active";
            var dragged = Nearest<IDragHandler>(from);
            if (dragged == null) return from.name + " can't be dragged";
            var ev = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerPress = from, pointerDrag = dragged, dragging = true };
            foreach (var h in dragged.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(ev);
            foreach (var h in dragged.GetComponents<IDragHandler>()) h.OnDrag(ev);
            ev.pointerEnter = to;
            var target = Nearest<IDropHandler>(to);
            if (target != null) foreach (var h in target.GetComponents<IDropHandler>()) h.OnDrop(ev);
            foreach (var h in dragged.GetComponents<IEndDragHandler>()) h.OnEndDrag(ev);
            return "";
        }

        static GameObject Nearest<T>(GameObject go)
        {
            while (go != null && go.GetComponents<T>().Length == 0) go = go.transform.parent?.gameObject;
            return go;
        }

        static string Type(GameObject go, string text)
        {
            if (!go.activeInHierarchy) return go.name + " is not active";
            var input = go.GetComponent<TMP_InputField>();
            if (input != null)
            {
                if (!input.IsInteractable() || input.readOnly) return go.name + " is not interactable";
                input.Select();
                input.text = text;
                return "";
            }
            foreach (var typer in go.GetComponents<ITypeTarget>()) { typer.TypeText(text); return ""; }
            return go.name + " is not an input field";
        }

        static string Submit(GameObject go)
        {
            var handlers = go.GetComponents<ISubmitHandler>();
            if (handlers.Length == 0) return go.name + " has nothing to submit";
            foreach (var h in handlers) h.OnSubmit(new BaseEventData(EventSystem.current));
            return "";
        }

        static void SubmitSelected()
        {
            var go = EventSystem.current.currentSelectedGameObject;
            var input = go != null ? go.GetComponent<TMP_InputField>() : null;
            if (input != null && input.isActiveAndEnabled) input.OnSubmit(new BaseEventData(EventSystem.current));
        }

        static string Toggle(GameObject go, bool on)
        {
            var t = go.GetComponent<UI.Toggle>();
            if (t == null) return go.name + " is not a toggle";
            if (!go.activeInHierarchy || !t.IsInteractable()) return go.name + " is not interactable";
            t.isOn = on;
            return "";
        }

        /// <summary>The active texts of the active scene, "path: text", one a line.</summary>
        public static List<string> Show() => Player.Run(ShowNow);

        static List<string> ShowNow()
        {
            var lines = new List<string>();
            foreach (var g in Visible().Where(g => g.activeInHierarchy))
                foreach (var c in g.m_Components)
                {
                    string text = c is TMP_Text t && t.enabled ? t.text : c is Text u && u.enabled ? u.text : null;
                    if (!string.IsNullOrEmpty(text)) lines.Add(g.transform.Path + ": " + text.Replace("\n", " | "));
                }
            return lines;
        }
    }

    /// <summary>An engine-package control that the console's "type" can fill (a date picker).</summary>
    public interface ITypeTarget { void TypeText(string text); }
}
