// Stands in for Unity's player: loads a scene, runs frames, turns typed commands into taps, keys and pointer
// moves, and prints what the screen shows as text. Used by Program (stdin) and in-process by the tests.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public sealed class GamePlayer
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // Resets the engine (a previous player's objects, time, prefs cache), then loads the scene.
    public GamePlayer(string dataDir = null, bool offline = false, string scene = "Init", string projectRoot = null)
    {
        EngineHost.Reset();
        EngineHost.Init(dataDir, offline, projectRoot);
        InfoServer.Start(EngineHost.DataPath);
        EngineHost.LoadScene(scene ?? "Init");
    }

    public bool Quitted { get { return EngineHost.QuitRequested; } }

    // Runs one command line and returns what it printed.
    public string Run(string line)
    {
        string[] a = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return "";
        string arg = a.Length > 1 ? a[1].Trim() : null;
        var sb = new StringWriter();
        TextWriter before = EngineHost.Out;
        EngineHost.Out = sb;
        try
        {
            switch (a[0])
            {
                case "wait": EngineHost.Run(float.Parse(arg, Inv)); break;
                case "click": Click(arg); break;
                case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); EngineHost.Frame(); break;
                case "press": Pointer(arg, true); break;
                case "move": Pointer(arg, EngineHost.PointerHeld); break;
                case "release": EngineHost.SetPointer(Input.mousePosition.x, Input.mousePosition.y, false); EngineHost.Frame(); break;
                case "focus": EngineHost.Broadcast("OnApplicationFocus", arg != "off"); break;
                case "show": sb.Write(Show(arg)); break;
                case "quit": Application.Quit(); break;
                default: sb.WriteLine("unknown command: " + a[0]); break;
            }
        }
        finally { EngineHost.Out = before; }
        return sb.ToString();
    }

    // Taps the active object at PATH: it gets OnClick, as NGUI's UICamera sends it, during one frame.
    void Click(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) { EngineHost.Out.WriteLine("no active object " + path); return; }
        EngineHost.Frame(() => go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver));
    }

    void Pointer(string xy, bool held)
    {
        string[] p = xy.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        EngineHost.SetPointer(float.Parse(p[0], Inv), float.Parse(p[1], Inv), held);
        EngineHost.Frame();
    }

    // Every active object under PATH (or every root), indented, with what it shows.
    public string Show(string path = null)
    {
        var sb = new StringBuilder();
        if (string.IsNullOrEmpty(path))
        {
            foreach (GameObject g in UnityEngine.Object.FindObjectsOfType<GameObject>())
                if (g.transform.parent == null) Print(g.transform, 0, sb);
        }
        else
        {
            GameObject go = GameObject.Find(path);
            if (go == null) sb.AppendLine("no active object " + path);
            else Print(go.transform, 0, sb);
        }
        return sb.ToString();
    }

    void Print(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf || Clipped(t)) return;
        sb.Append(' ', depth * 2).Append(t.name).Append(Details(t.gameObject)).AppendLine();
        foreach (Transform c in t) Print(c, depth + 1, sb);
    }

    // Off the screen: outside the clip region of a clipping panel it is in (NGUI's scroll views). A panel itself
    // is not drawn: a scroll view moved off its parent's region still shows what it holds inside its own.
    static bool Clipped(Transform t)
    {
        if (t.GetComponent<UIPanel>() != null) return false;
        for (Transform p = t.parent; p != null; p = p.parent)
        {
            UIPanel panel = p.GetComponent<UIPanel>();
            if (panel == null || panel.baseClipRegion.z <= 0 || panel.baseClipRegion.w <= 0) continue;
            Vector3 at = p.InverseTransformPoint(t.position);
            if (Math.Abs(at.x - panel.baseClipRegion.x - panel.clipOffset.x) > panel.baseClipRegion.z / 2
                || Math.Abs(at.y - panel.baseClipRegion.y - panel.clipOffset.y) > panel.baseClipRegion.w / 2) return true;
        }
        return false;
    }

    #region what an object shows (NGUI widgets, the game's UIButtonClick, world renderers)
    static string Details(GameObject g)
    {
        var sb = new StringBuilder();
        UILabel label = g.GetComponent<UILabel>();
        if (label != null && label.enabled) sb.Append("  \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
        UISprite sprite = g.GetComponent<UISprite>();
        if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName)) sb.Append("  sprite=").Append(sprite.spriteName);
        if (sprite != null && sprite.enabled && sprite.flip != UIBasicSprite.Flip.Nothing) sb.Append("  flip=").Append(sprite.flip);
        if (sprite != null && sprite.enabled && sprite.color.r == sprite.color.g && sprite.color.g == sprite.color.b && sprite.color.r > 0f && sprite.color.r < 1f) sb.Append("  gray");
        UIProgressBar bar = g.GetComponent<UIProgressBar>();
        if (bar != null) sb.Append("  value=").Append(bar.value.ToString("0.##", Inv));
        UIButtonClick button = g.GetComponent<UIButtonClick>();
        if (button != null)
            sb.Append("  -> ").Append(button._target == null ? "(none)" : button._target.name).Append('.').Append(button._functionName)
              .Append("(").Append(string.IsNullOrEmpty(button._param) ? "" : "\"" + button._param + "\"").Append(')');
        Renderer r = g.GetComponent<Renderer>();
        if (r != null && r.enabled) sb.Append("  ").Append(ScreenPosition(g.transform.position));
        return sb.ToString();
    }

    static string ScreenPosition(Vector3 world)
    {
        foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
        {
            if (!c.enabled || c.gameObject.layer == LayerMask.NameToLayer("UI")) continue;     // UI cameras draw only the UI
            Vector3 v = c.WorldToViewportPoint(world);
            if (v.z <= 0 || v.x < 0 || v.x > 1 || v.y < 0 || v.y > 1) continue;
            Vector3 s = c.WorldToScreenPoint(world);
            return "screen=(" + s.x.ToString("0", Inv) + ", " + s.y.ToString("0", Inv) + ")";
        }
        return "offscreen";
    }
    #endregion
}
