// The start program: it does the Unity player's part. It registers the scene builders, loads scene
// 0, and runs frames as the typed commands on standard input ask.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Commands are read one line at a time from standard input, and each one runs to the end, frames
/// included, before the next line is read.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // The builders must be in place first, because LoadScene(0) calls the builder at list
        // position 0 straight away.
        Scenes.Register();
        Engine.LoadScene(0);
        string line;
        // Reading stops at the end of input or once Application.Quit has set Engine.quit. The flag
        // is checked before each read, so no further line is taken after a quit.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
            Commands.Run(line);
    }
}

/// <summary>
/// The typed commands: wait, press, hold, call, set and show. PATH is a slash path from a root
/// object of the loaded scenes, inactive objects included.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Every command's output goes here, so a caller can swap in another writer. Exceptions raised
    /// inside scripts go to standard error through Engine.Guard instead.
    /// </summary>
    public static TextWriter Out = Console.Out;
    /// <summary>
    /// Numbers always parse with a dot as the decimal point, whatever the machine's culture, so
    /// "0.5" means a half everywhere.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static void Run(string line)
    {
        // Runs of spaces count as one separator, so "wait   2" still gives two words.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are skipped, which lets a command script carry
        // notes.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        // Any failure prints one error line and leaves the loop free for the next command; this
        // includes a missing word, which indexes past the end of words. A method that threw inside
        // Invoke is reported by its own message rather than by the reflection wrapper's.
        try
        {
            switch (words[0])
            {
                case "wait": Frames(float.Parse(words[1], Inv)); break;
                // A press lasts exactly one frame, because 1/60 s rounds to one Step. Engine.Press
                // marks the button as both held and newly down for that frame only.
                case "press": Engine.Press(words[1]); Frames(1f / 60); Engine.Release(words[1]); break;
                case "hold": Engine.Press(words[1]); Frames(float.Parse(words[2], Inv)); Engine.Release(words[1]); break;
                case "call": Member(words.Skip(1).ToArray(), false); break;
                case "set": Member(words.Skip(1).ToArray(), true); break;
                // The rest of the line is rejoined with single spaces, so object names that
                // contain spaces can be shown.
                case "show": Show(Resolve(string.Join(" ", words.Skip(1))), 0); break;
                default: Out.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e) { Out.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message); }
    }

    static void Frames(float seconds)
    {
        // Seconds become whole frames by rounding at 60 per second: 0.5 gives 30 steps, 0.01 gives
        // 1, and zero or a negative value gives none. A quit during the run stops the remaining
        // steps.
        for (int i = (int)Math.Round(seconds * 60); i > 0 && !Engine.quit; i--) Engine.Step();
    }

    /// <summary>A slash path from a root; NAME#N takes the Nth of the children so named (pooled copies).</summary>
    public static GameObject Resolve(string path)
    {
        GameObject found = null;
        foreach (var part in path.Split('/'))
        {
            // A part without # takes the first match, while "Pistol#3" takes the third child named
            // Pistol.
            var name = part.Split('#')[0];
            int nth = part.Contains('#') ? int.Parse(part.Split('#')[1]) : 1;
            // The first part is searched among the roots, skipping those that test false. Each
            // later part is searched among the children of what the previous part found, in child
            // order.
            var candidates = found ? found.transform.Cast<Transform>().Select(t => t.gameObject) : Engine.Roots.Where(r => r);
            // A missing part anywhere fails the whole path, and the message names the full path
            // rather than the part that failed.
            found = candidates.Where(g => g.name == name).Skip(nth - 1).FirstOrDefault() ?? throw new Exception("no object " + path);
        }
        return found;
    }

    // call PATH COMPONENT.METHOD [ARGS] and set PATH COMPONENT.MEMBER VALUE.
    static void Member(string[] words, bool set)
    {
        // The member word is the first word shaped like Name.Member. Everything before it is the
        // path and everything after it the arguments, so a path word shaped that way would be
        // taken as the member.
        int at = Array.FindIndex(words, w => Regex.IsMatch(w, @"^[A-Za-z_]\w*\.\w+$"));
        // at is -1 when no word matches and 0 when nothing precedes the member word.
        if (at < 1) throw new Exception("expected PATH COMPONENT.MEMBER");
        var target = Resolve(string.Join(" ", words.Take(at)));
        var names = words[at].Split('.');
        var args = words.Skip(at + 1).ToArray();
        // GameObject addresses the object itself. Any other name picks the first component whose
        // class, or a base class, has that short name, so "MonoBehaviour" picks the first script.
        object obj = names[0] == "GameObject" ? target : target.GetComponents<Component>().FirstOrDefault(c => IsA(c.GetType(), names[0]))
            ?? throw new Exception("no " + names[0] + " on " + target.name);
        // Only public members are reachable; FlattenHierarchy adds public statics declared on base
        // classes.
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        var type = obj.GetType();
        if (set)
        {
            // A field wins over a property of the same name. The value is all remaining words
            // rejoined, so a string value may contain spaces.
            var field = type.GetField(names[1], flags);
            var prop = type.GetProperty(names[1], flags);
            if (field != null) field.SetValue(obj, Convert(string.Join(" ", args), field.FieldType));
            else if (prop != null) prop.SetValue(obj, Convert(string.Join(" ", args), prop.PropertyType));
            else throw new Exception("no member " + words[at]);
            return;
        }
        // The method is the first one listed with that name whose parameter count admits the given
        // arguments, with optional parameters allowed to be left out. For example, two words fit a
        // method with two required parameters and one optional one.
        var method = type.GetMethods(flags).FirstOrDefault(m => m.Name == names[1] && args.Length <= m.GetParameters().Length && args.Length >= m.GetParameters().Count(p => !p.IsOptional))
            ?? throw new Exception("no method " + words[at] + " taking " + args.Length);
        var ps = method.GetParameters();
        // Given arguments are converted by parameter type. An omitted optional parameter takes its
        // declared default, or a newly created instance of its type when that default is null.
        var values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue is DBNull || p.DefaultValue == null ? Activator.CreateInstance(p.ParameterType) : p.DefaultValue).ToArray();
        var result = method.Invoke(obj, values);
        // A returned IEnumerator is run as a coroutine on the component that returned it, so
        // `call` can start routines. Other results are printed, with a Unity object that tests
        // false shown as "null"; a void method prints nothing.
        if (result is System.Collections.IEnumerator routine && obj is MonoBehaviour mb) mb.StartCoroutine(routine);
        else if (result != null) Out.WriteLine(result is UnityEngine.Object o && !o ? "null" : result.ToString());
    }

    /// <summary>
    /// Matches by short name up the base-class chain; running past the top of the chain gives null
    /// and ends with false.
    /// </summary>
    static bool IsA(Type t, string name) => t != null && (t.Name == name || IsA(t.BaseType, name));

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(bool)) return bool.Parse(text);
        if (type == typeof(int)) return int.Parse(text, Inv);
        if (type == typeof(float)) return float.Parse(text, Inv);
        // "1,2" gives a Vector2 (1,2) or a Vector3 (1,2,0); for a Vector2 any third number is
        // dropped.
        if (type == typeof(Vector3) || type == typeof(Vector2))
        {
            var n = text.Split(',').Select(s => float.Parse(s, Inv)).ToArray();
            var v = new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            return type == typeof(Vector3) ? v : (object)(Vector2)v;
        }
        // Object and component arguments are given as paths, and a component is taken from the
        // object found.
        if (type == typeof(GameObject)) return Resolve(text);
        if (typeof(Component).IsAssignableFrom(type)) return Resolve(text).GetComponent(type);
        if (type.IsEnum) return Enum.Parse(type, text);
        // An array takes space-separated items. In `call` each argument is a single word, so it
        // yields a one-item array there, while `set` passes all the remaining words.
        if (type.IsArray)
        {
            var items = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var array = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType()), i);
            return array;
        }
        throw new Exception("can't make a " + type.Name + " of " + text);
    }

    static string Parts(params string[] parts) => string.Join(", ", parts.Where(s => s != null));
    /// <summary>
    /// Formats a colour as r,g,b,a to two decimals, so opaque white prints 1.00,1.00,1.00,1.00.
    /// </summary>
    static string A(Color c) => string.Join(",", new[] { c.r, c.g, c.b, c.a }.Select(f => f.ToString("0.00", Inv)));

    // Prints the object and its children: active or not, and what each one shows.
    static void Show(GameObject g, int depth)
    {
        // Each component gives at most one phrase, from the first arm its type matches, and
        // components with nothing to report are dropped.
        var parts = g.GetComponents<Component>().Select(c => c switch
        {
            Text t => $"text \"{t.text.Replace("\n", "\\n")}\" colour {A(t.color)}",
            Image i => $"image colour {A(i.color)} fill {i.fillAmount.ToString("0.00", Inv)}" + (i.sprite ? " sprite " + i.sprite.name : ""),
            RawImage r => $"image colour {A(r.color)}",
            Toggle t => t.isOn ? "on" : "off",
            Slider s => "value " + s.value.ToString(Inv),
            Dropdown d => $"value {d.value} of [{string.Join(", ", d.options.Select(o => o.text))}]",
            Scrollbar s => "scroll " + s.value.ToString("0.00", Inv),
            TextMesh t => $"text \"{t.text}\"",
            TextMeshPro t => $"text \"{t.text}\"",
            AudioSource a => Parts(a.isPlaying ? $"playing \"{a.clip.name}\"" : null,
                a.lastOneShot ? $"last one-shot \"{a.lastOneShot.name}\" at {a.lastOneShotVolume.ToString("0.00", Inv)}" : null),
            Renderer r => Parts(r.sharedMaterial ? "material " + r.sharedMaterial.name : null, r.enabled ? null : "renderer off"),
            Animation an => an.lastPlayed == null ? null : $"animation \"{an.lastPlayed}\"",
            MeshFilter f => f.sharedMesh ? f.sharedMesh.vertices.Length + " vertices" : null,
            Light l => l.enabled ? "light on" : "light off",
            ParticleSystem p => (p.isPlaying ? "playing, " : "") + p.particles.Length + " particles, " + p.particles.Count(x => x.startSize > 0) + " drawn",
            Camera cam => "fov " + cam.fieldOfView.ToString(Inv),
            _ => null
        }).Where(s => !string.IsNullOrEmpty(s)).ToList();
        // Only the first Selectable is checked, and that covers buttons, toggles, sliders,
        // dropdowns and scrollbars alike.
        var button = g.GetComponent<Selectable>();
        if (button && !button.interactable) parts.Add("not interactable");
        // Each level of depth indents two spaces. "(inactive)" follows the object's own flag, so a
        // child of an inactive parent is printed without it.
        Out.WriteLine(new string(' ', depth * 2) + g.name + (g.activeSelf ? "" : " (inactive)") + (parts.Count > 0 ? ": " + string.Join("; ", parts) : ""));
        foreach (Transform child in g.transform) Show(child.gameObject, depth + 1);
    }
}
