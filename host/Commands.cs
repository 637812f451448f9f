// The host's commands (one a line): send, check, touch, move, release, drag, tilt, wait, show, quit.
// Each prints one line saying what it did; show prints the object or the scene's root objects.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Runs one text command per call and prints one result line; most commands run EngineHost.Frame
/// after acting, so the printout already includes the engine's response. The static finger is the
/// only state kept between calls, and it links touch, move and release.
/// </summary>
public static class Commands
{
    /// <summary>
    /// The invariant culture makes "0.5" parse and print with a dot whatever the machine's locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// World position of the simulated finger. Touch sets it, move walks it to a target, and
    /// release keeps it. A move without a new touch therefore starts from the last point, or from
    /// the zero vector if no touch has happened yet.
    /// </summary>
    static Vector3 finger;

    public static void Run(string line)
    {
        // A null separator splits on any whitespace and RemoveEmptyEntries drops the empty pieces,
        // so "  send   A  B" gives three words.
        string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # print nothing.
        if (a.Length == 0 || a[0].StartsWith("#"))
        {
            return;
        }
        // Any exception from parsing, lookup or a game script becomes one "error:" line below, so
        // one bad command does not end a run of them.
        try
        {
            switch (a[0])
            {
                case "send":
                    Send(a);
                    break;
                case "check":
                    Need(a, 3);
                    UICheckbox box = Find(a[1]).GetComponent<UICheckbox>();
                    if (box == null)
                    {
                        throw new Exception("no UICheckbox at " + a[1]);
                    }
                    // bool.Parse ignores case, and any other text throws and becomes an error
                    // line. The printed value is read back after the frame.
                    box.isChecked = bool.Parse(a[2]);
                    EngineHost.Frame();
                    Console.WriteLine("check " + a[1] + " = " + box.isChecked);
                    break;
                case "touch":
                    Need(a, 3);
                    finger = Plane(a);
                    EngineHost.Press(ToScreen(finger));
                    EngineHost.Frame();
                    Console.WriteLine("touch " + V(finger) + " screen " + V(ToScreen(finger)));
                    break;
                case "move":
                    Need(a, 3);
                    Vector3 from = finger, to = Plane(a);
                    // A frame each 0.1 units, as a finger drawing at an ordinary pace.
                    int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / 0.1f));
                    for (int i = 1; i <= steps; i++)
                    {
                        // i starts at 1 because touch already pressed the start point, and i ==
                        // steps lands exactly on the target.
                        finger = Vector3.Lerp(from, to, i / (float)steps);
                        EngineHost.Move(ToScreen(finger));
                        EngineHost.Frame();
                    }
                    Console.WriteLine("move to " + V(to) + " screen " + V(ToScreen(to)));
                    break;
                case "release":
                    EngineHost.Release();
                    EngineHost.Frame();
                    Console.WriteLine("release");
                    break;
                case "drag":
                    Drag(a);
                    break;
                case "tilt":
                    Need(a, 3);
                    // Only x and y come from the command and z is 0; no frame runs before
                    // Input.acceleration is printed.
                    EngineHost.Tilt(new Vector3(F(a[1]), F(a[2]), 0f));
                    Console.WriteLine("tilt " + V(Input.acceleration));
                    break;
                case "wait":
                    Need(a, 2);
                    EngineHost.Run(F(a[1]));
                    Console.WriteLine("wait " + a[1] + " s, time " + Time.time.ToString("0.###", Inv));
                    break;
                case "show":
                    if (a.Length > 1)
                    {
                        Show(Find(a[1]));
                    }
                    else
                    {
                        // FindObjectsOfType returns active objects only, so an inactive root is
                        // missing from this list.
                        var roots = Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null);
                        Console.WriteLine("scene " + Application.loadedLevelName + ", time " + Time.time.ToString("0.###", Inv)
                            + ", roots: " + string.Join(", ", roots.Select(t => t.name)));
                    }
                    break;
                case "quit":
                    Console.WriteLine("quit");
                    break;
                default:
                    Console.WriteLine("error: unknown command " + a[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + e.Message);
        }
    }

    /// <summary>
    /// Usage: send PATH METHOD [VALUE...]. Any words after the method are joined with single spaces
    /// into one value.
    /// </summary>
    static void Send(string[] a)
    {
        Need(a, 3);
        GameObject g = Find(a[1]);
        object arg = null;
        if (a.Length > 3)
        {
            string s = string.Join(" ", a.Skip(3));
            // The tries go from the narrowest type. "3" becomes an int, while "3.5" or "1e3"
            // becomes a float because the Integer style takes no exponent. "true" becomes a bool,
            // and anything else stays a string.
            if (int.TryParse(s, NumberStyles.Integer, Inv, out int i))
            {
                arg = i;
            }
            else if (float.TryParse(s, NumberStyles.Float, Inv, out float f))
            {
                arg = f;
            }
            else if (bool.TryParse(s, out bool b))
            {
                arg = b;
            }
            else
            {
                arg = s;
            }
        }
        if (arg == null)
        {
            // RequireReceiver makes Unity report a method that no component on the object has,
            // instead of ignoring it.
            g.SendMessage(a[2], SendMessageOptions.RequireReceiver);
        }
        else
        {
            g.SendMessage(a[2], arg, SendMessageOptions.RequireReceiver);
        }
        EngineHost.Frame();
        Console.WriteLine("send " + a[2] + (arg == null ? "" : "(" + arg + ")") + " to " + a[1]);
    }

    /// <summary>
    /// Usage: drag PATH DX DY. The panel is driven by its own Press and Drag calls rather than by
    /// simulated touches.
    /// </summary>
    static void Drag(string[] a)
    {
        Need(a, 4);
        UIDraggablePanel panel = Find(a[1]).GetComponent<UIDraggablePanel>();
        if (panel == null)
        {
            throw new Exception("no UIDraggablePanel at " + a[1]);
        }
        Vector2 delta = new Vector2(F(a[2]), F(a[3]));
        // The delta is split into five equal drags with a frame after each, so (100, 0) gives five
        // drags of (20, 0).
        panel.Press(true);
        for (int i = 0; i < 5; i++)
        {
            panel.Drag(delta / 5f);
            EngineHost.Frame();
        }
        // The position is read before Press(false), so the output shows where the panel stood when
        // let go, before anything the release sets off.
        Vector3 dropped = panel.transform.localPosition;
        panel.Press(false);
        EngineHost.Frame();
        Console.WriteLine("drag " + a[1] + " by " + V(delta) + ", let go at " + V(dropped));
    }

    // A path A/B/C; the part after the deepest active object may be inactive.
    static GameObject Find(string path)
    {
        // GameObject.Find only finds active objects. On failure, shorter prefixes are tried from
        // the deepest, and the rest of the path is looked up with Transform.Find, which also
        // reaches inactive children. For "A/B/C" with C switched off, "A/B" is found and then "C"
        // under it. The first path part must be an active object.
        GameObject g = GameObject.Find(path);
        string[] parts = path.Split('/');
        for (int i = parts.Length - 1; g == null && i > 0; i--)
        {
            GameObject top = GameObject.Find(string.Join("/", parts.Take(i)));
            Transform t = top != null ? top.transform.Find(string.Join("/", parts.Skip(i))) : null;
            g = t != null ? t.gameObject : null;
        }
        if (g == null)
        {
            throw new Exception("not found: " + path);
        }
        return g;
    }

    static void Show(GameObject g)
    {
        Transform t = g.transform;
        // activeInHierarchy is false when any ancestor is off, and "(self off)" marks an object
        // that is switched off itself.
        Console.WriteLine(Path(t) + ": active " + g.activeInHierarchy + (g.activeSelf ? "" : " (self off)") + ", tag " + g.tag
            + ", local " + V(t.localPosition) + ", world " + V(t.position) + ", rot " + V(t.eulerAngles) + ", scale " + V(t.localScale));
        foreach (Component c in g.GetComponents(typeof(Component)))
        {
            if (c is Transform)
            {
                continue;
            }
            var values = new System.Collections.Generic.List<string>();
            if (c is Behaviour b && !b.enabled)
            {
                values.Add("enabled=False");
            }
            // Walking up from the concrete type with DeclaredOnly lists each public member once,
            // at the class that declares it, and stops short of MonoBehaviour, Behaviour and
            // Component.
            for (Type d = c.GetType(); d != typeof(MonoBehaviour) && d != typeof(Behaviour) && d != typeof(Component); d = d.BaseType)
            {
                const BindingFlags Public = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                foreach (FieldInfo f in d.GetFields(Public))
                {
                    values.Add(f.Name + "=" + Format(f.GetValue(c)));
                }
                foreach (PropertyInfo p in d.GetProperties(Public))
                {
                    // Indexers need arguments, and reading material, materials or mesh makes Unity
                    // create an instance copy, so all of these are skipped.
                    if (p.CanRead && p.GetIndexParameters().Length == 0 && p.Name != "material" && p.Name != "materials" && p.Name != "mesh")
                    {
                        values.Add(p.Name + "=" + Format(p.GetValue(c)));
                    }
                }
            }
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", values));
        }
        Console.WriteLine("  children: " + string.Join(", ", t.Cast<Transform>().Select(k => k.name + (k.gameObject.activeSelf ? "" : " (off)"))));
    }

    static string Format(object v)
    {
        // Case order matters: Material comes before Object so that materials list their float
        // properties, and float comes before the fallback so that it gets three decimals.
        switch (v)
        {
            case null:
                return "null";
            case Material m when m != null:
                string[] floats = m.GetPropertyNames(MaterialPropertyType.Float);
                return floats.Length == 0 ? m.name : m.name + " {" + string.Join(", ", floats.Select(n => n + "=" + Format(m.GetFloat(n)))) + "}";
            case Object o:
                // Unity's overloaded == makes a destroyed object compare equal to null, so it
                // prints "null".
                return o == null ? "null" : o.name;
            case string s:
                return "\"" + s + "\"";
            case float f:
                return f.ToString("0.###", Inv);
            case Vector3 p:
                return V(p);
            case Delegate d:
                return d.Method.Name;
            case IList l:
                // At most eight items are shown, followed by the count, so a ten-item list prints
                // eight items and ", ... 10".
                return "[" + string.Join(", ", l.Cast<object>().Take(8).Select(Format)) + (l.Count > 8 ? ", ... " + l.Count : "") + "]";
        }
        Type t = v.GetType();
        // Other value types print through Convert.ToString in the invariant culture, and other
        // reference types print only their type name.
        return t.IsPrimitive || t.IsEnum || t.IsValueType ? Convert.ToString(v, Inv) : t.Name;
    }

    static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    static string V(Vector3 v)
    {
        // At most three decimals are kept and trailing zeros are dropped, so 1.5 prints "1.5" and
        // 0.12345 prints "0.123".
        return "(" + v.x.ToString("0.###", Inv) + ", " + v.y.ToString("0.###", Inv) + ", " + v.z.ToString("0.###", Inv) + ")";
    }

    // World X Y on the game plane (the LineDrawer's drawing plane when there is one, else z 0).
    static Vector3 Plane(string[] a)
    {
        // With GameScene's levelZ of -1, the plane is z 0.
        return new Vector3(F(a[1]), F(a[2]), LineDrawer.instance != null ? LineDrawer.instance.levelZ + 1f : 0f);
    }

    static Vector2 ToScreen(Vector3 world)
    {
        Camera cam = Camera.main;
        if (cam == null)
        {
            throw new Exception("no main camera");
        }
        return cam.WorldToScreenPoint(world);
    }

    static float F(string s)
    {
        return float.Parse(s, NumberStyles.Float, Inv);
    }

    static void Need(string[] a, int count)
    {
        if (a.Length < count)
        {
            // count includes the command word, so Need(a, 3) reports "needs 2 argument(s)".
            throw new Exception("usage: " + a[0] + " needs " + (count - 1) + " argument(s)");
        }
    }
}
