// Stand-in for the Unity player: loads the first scene, runs frames and plays the user's part (find, tap, type, look).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityPlayer
{
    public class Player
    {
        public const float Step = 1f / 30f;

        public void Start(params Assembly[] asms)
        {
            EngineHost.Reset();
            EngineHost.Boot(asms.Length > 0 ? asms : new[] { Assembly.Load("Assembly-CSharp") });
            SceneManager.LoadScene("LoginScene");
        }

        // Game time passes at once in fixed steps; while a web request is in flight, real time is given for its reply.
        public void Wait(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / Step); i < n; i++)
            {
                var until = DateTime.UtcNow.AddSeconds(15);
                while (EngineHost.WebBusy && DateTime.UtcNow < until) Thread.Sleep(5);
                EngineHost.Frame(Step);
            }
        }

        static IEnumerable<GameObject> All(GameObject go)
        {
            yield return go;
            for (int i = 0; i < go.transform.childCount; i++)
                foreach (var c in All(go.transform.GetChild(i).gameObject)) yield return c;
        }

        static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        // A path from a root, or any unique ending of one; active objects win a tie.
        // "PATH#N" takes the Nth of several matches, in tree order.
        public GameObject Find(string path)
        {
            int hash = path.LastIndexOf('#'), nth = 0;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth)) path = path.Substring(0, hash);
            var hits = EngineHost.Roots.ToList().SelectMany(All).Where(g => { var p = PathOf(g); return p == path || p.EndsWith("/" + path); }).ToList();
            if (hits.Count > 1) hits = hits.Where(g => g.activeInHierarchy).ToList();
            if (nth > 0) return hits.ElementAtOrDefault(nth - 1);
            if (hits.Count > 1) throw new InvalidOperationException("ambiguous: " + string.Join(", ", hits.Select(PathOf)));
            return hits.FirstOrDefault();
        }

        // Clicks the Button or flips the Toggle at path; false when there is nothing to tap.
        public bool Tap(string path)
        {
            var go = Find(path);
            if (go == null || !go.activeInHierarchy) return false;
            var button = go.GetComponents<Button>().FirstOrDefault();
            if (button != null)
            {
                if (!button.interactable) return false;
                button.onClick.Invoke();
                return true;
            }
            var toggle = go.GetComponents<Toggle>().FirstOrDefault();
            if (toggle == null) return false;
            toggle.isOn = !toggle.isOn;
            return true;
        }

        public bool Type(string path, string text)
        {
            var go = Find(path);
            var input = go != null && go.activeInHierarchy ? go.GetComponents<InputField>().FirstOrDefault() : null;
            if (input == null) return false;
            input.text = text;
            input.onEndEdit.Invoke(text);
            return true;
        }

        // What a player sees: each active object that shows something, indented under its shown parent.
        // An object that shows nothing is left out, but heads what it holds when that is more than one
        // thing; a lone thing shown below it carries the path down instead.
        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (var root in EngineHost.Roots.ToList()) Show(root, "", 0, sb);
            return sb.ToString();
        }

        static IEnumerable<GameObject> Children(GameObject go) =>
            Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToList();

        static bool Visible(GameObject go) => go.activeInHierarchy && (Shows(go) != null || Children(go).Any(Visible));

        static void Show(GameObject go, string path, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            path += go.name;
            string what = Shows(go);
            var shown = Children(go).Where(Visible).ToList();
            if (what == null && shown.Count <= 1)
            {
                if (shown.Count == 1) Show(shown[0], path + "/", depth, sb);
                return;
            }
            sb.Append(' ', depth * 2).Append(path).Append(what).Append('\n');
            foreach (var c in shown) Show(c, "", depth + 1, sb);
        }

        static string Shows(GameObject go)
        {
            var parts = new List<string>();
            foreach (var t in go.GetComponents<Text>()) if (!string.IsNullOrEmpty(t.text)) parts.Add(": " + t.text.Replace("\n", " "));
            foreach (var f in go.GetComponents<InputField>()) parts.Add(" [input: " + f.text + "]");
            foreach (var b in go.GetComponents<Button>()) parts.Add(b.interactable ? " [button]" : " [button](off)");
            foreach (var t in go.GetComponents<Toggle>()) parts.Add(t.isOn ? " [x]" : " [ ]");
            foreach (var im in go.GetComponents<Image>())
                if (im.fillAmount < 1) parts.Add(" (fill " + im.fillAmount.ToString("0.00") + ")");
                else if (parts.Count == 0 && go.transform.childCount == 0) parts.Add(" [image" + (im.sprite != null ? " " + im.sprite.name : "") + "]");
            return parts.Count == 0 ? null : string.Concat(parts);
        }

        public void Pause() => EngineHost.Broadcast("OnApplicationPause", true);
        public void Resume() => EngineHost.Broadcast("OnApplicationPause", false);
        public void Quit() => EngineHost.Broadcast("OnApplicationQuit");
    }
}
