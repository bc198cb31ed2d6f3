/*
 * Drives the game from a console. Main points the engine's data folder at the RCGAME_DATA variable
 * or a default folder under local application data. Host.Start then sets the screen size, the
 * collision layers and the shaders, and it registers the scenes and loads scene 0. Each input line
 * goes to Host.Run until Run returns false or input ends. Run splits the line into words and hands
 * them to helpers that fake mouse, key and text input through Input. Each helper then advances the
 * engine with Frame or RunFrames, so a command's effects show up in the frames it runs. Button
 * presses run actions that Build keeps under each button's name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The engine's part: registers the scene builders, loads scene 0, runs frames and reads one
/// command a line from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // An unset variable gives null, so the ?? falls back to the default folder. The path is
        // set before Host.Start, so the first scene load already sees it.
        Engine.DataPath = Environment.GetEnvironmentVariable("RCGAME_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "rcgame");
        Host.Start();
        Console.WriteLine("Scene 0 loaded. Commands: frames N, click NAME, press NAME [N], drag X Y DX DY, key K [N], type TEXT, move NAME X Y Z, show NAME, pref KEY, scene N, quit");
        string line;
        // ReadLine returns null at end of input, which ends the loop just as quit does. A blank
        // line keeps the loop going because Run returns true for it.
        while ((line = Console.ReadLine()) != null && Host.Run(line)) { }
    }
}

public static class Host
{
    /// <summary>
    /// Two pixels in from the top-right corner, which is (2398, 1198) at the size Start sets. Press
    /// holds the mouse here, and the button's action is then called directly rather than found by
    /// where the mouse is.
    /// </summary>
    static Vector3 PressPoint => new Vector3(Screen.width - 2, Screen.height - 2, 0);

    public static void Start()
    {
        // The screen size is set first, because PressPoint and Click's on-screen check both read
        // it.
        Screen.width = 2400;
        Screen.height = 1200;
        // Layer 8 holds the car's own colliders, so ignoring layer 8 against layer 8 keeps the
        // car's parts from colliding with each other.
        Physics.IgnoreLayerCollision(8, 8);
        Shader.Add("Hidden/Post FX/Bloom");
        Shader.Add("Hidden/Post FX/Uber Shader");
        Scenes.Register();
        Engine.LoadScene(0);
        // Two frames run after scene 0 loads, so the scene has run before the first command is
        // read.
        Engine.RunFrames(2);
    }

    /// <summary>Runs one typed command; false on quit.</summary>
    public static bool Run(string line)
    {
        // RemoveEmptyEntries drops runs of spaces. Commands that take a free name or text (click,
        // type, show) instead cut the trimmed line after their keyword, so spaces inside the name
        // survive.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return true;
        try
        {
            switch (w[0])
            {
                case "quit": return false;
                // A missing count makes w[1] throw IndexOutOfRangeException, and a non-number
                // throws FormatException. The catch below reports both and keeps the loop going.
                case "frames": Engine.RunFrames(int.Parse(w[1])); break;
                // A bare "click" trims to five characters, so Substring(6) throws
                // ArgumentOutOfRangeException. That is an ArgumentException, so the filter below
                // catches it.
                case "click": Click(line.Trim().Substring(6)); break;
                // The hold defaults to one frame; "press Go 5" holds for five frames.
                case "press": Press(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); break;
                case "drag": Drag(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4])); break;
                case "key": Key(w[1], w.Length > 2 ? int.Parse(w[2]) : 1); break;
                case "type": Type(line.Trim().Substring(5)); break;
                // If no object has the name, the resulting NullReferenceException is caught below.
                // One frame runs after the move.
                case "move": Engine.FindAny(w[1]).transform.position = new Vector3(float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4])); Engine.Frame(); break;
                case "show": Show(line.Trim().Substring(5)); break;
                // The key is read as all three types because the command does not say which type
                // it holds.
                case "pref": Console.WriteLine(w[1] + " = int " + PlayerPrefs.GetInt(w[1]) + ", float " + PlayerPrefs.GetFloat(w[1]) + ", string \"" + PlayerPrefs.GetString(w[1]) + "\""); break;
                // The index is one that Scenes.Register gave a builder. Two frames run after the
                // load, as after the first load.
                case "scene": Application.LoadLevel(int.Parse(w[1])); Engine.RunFrames(2); break;
                default: Console.WriteLine("Unknown command: " + w[0]); break;
            }
        }
        catch (Exception e) when (e is NullReferenceException || e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            // Only these four exception kinds, which bad or missing words and unknown names raise,
            // become this message. Any other exception leaves Run and ends Main.
            Console.WriteLine("Cannot do that: " + line);
        }
        return true;
    }

    /// <summary>Mouse down and up over the object, at the point where a camera's ray reaches it.</summary>
    public static void Click(string name)
    {
        // GameObject.Find returns only active objects, so a hidden target gets the "is not shown"
        // message.
        GameObject target = GameObject.Find(name);
        if (target == null) { Console.WriteLine(name + " is not shown"); return; }
        // Cameras are tried in the order Engine.All gives them. The first camera that has the
        // target on screen and whose ray reaches the target's own collider is used.
        foreach (Camera cam in Engine.All<Camera>())
        {
            Vector3 p = cam.WorldToScreenPoint(target.transform.position);
            // Off-screen points are skipped, so only a camera that frames the target can click it.
            if (p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) continue;
            // The mask 1 << target.layer lets the ray hit only the target's layer, which is 256
            // for a target on layer 8. The collider check then rules out another object on that
            // layer lying in front. The ray reaches at most 1000 units.
            if (Physics.Raycast(cam.ScreenPointToRay(p), out RaycastHit hit, 1000, 1 << target.layer) && hit.collider.gameObject == target)
            {
                // z is zeroed so the mouse gets only the screen x and y, as in Drag's positions.
                p.z = 0;
                // Down and up fall in separate frames, so scripts that poll the mouse see the
                // press in one frame and the release in the next.
                Input.SetMouse(p, true);
                Engine.Frame();
                Input.SetMouse(p, false);
                Engine.Frame();
                return;
            }
        }
        Console.WriteLine("No camera sees " + name);
    }

    /// <summary>Presses a UI button: held for the frames given, then its onClick listener runs.</summary>
    public static void Press(string name, int frames)
    {
        GameObject button = GameObject.Find(name);
        // The name must both be active and have a registered action. The action is what actually
        // runs, so an active object with no entry is refused.
        if (button == null || !Build.buttons.ContainsKey(name)) { Console.WriteLine(name + " is not a shown button"); return; }
        // The steps run in a fixed order: select the button, mouse down, the down action, the held
        // frames, mouse up, the up action, the click action, and one more frame.
        foreach (EventSystem system in Engine.All<EventSystem>()) system.currentSelectedGameObject = button;
        Input.SetMouse(PressPoint, true);
        // The level editor's arrow buttons register down and up actions. So "press MoveUp 10"
        // keeps OnDown's state for ten frames before OnUp runs and then OnClick.
        if (Build.downs.TryGetValue(name, out Action down)) down();
        Engine.RunFrames(frames);
        Input.SetMouse(PressPoint, false);
        if (Build.ups.TryGetValue(name, out Action up)) up();
        // The click action runs after the release, as a UI button's click does. One more frame
        // lets its effects play out.
        Build.buttons[name]();
        Engine.Frame();
    }

    /// <summary>
    /// Holds the mouse from (x, y) to (x + dx, y + dy) over seven frames, moving i/6 of the way
    /// each time, then releases at the end point. For "drag 100 100 60 0" the held x values are
    /// 100, 110, 120 and so on up to 160, and the release is at (160, 100).
    /// </summary>
    public static void Drag(float x, float y, float dx, float dy)
    {
        const int steps = 6;
        for (int i = 0; i <= steps; i++)
        {
            Input.SetMouse(new Vector3(x + dx * i / steps, y + dy * i / steps, 0), true);
            Engine.Frame();
        }
        Input.SetMouse(new Vector3(x + dx, y + dy, 0), false);
        Engine.Frame();
    }

    /// <summary>
    /// The key stays down for the given number of frames. It is then released, and one frame runs
    /// so scripts see the release.
    /// </summary>
    public static void Key(string key, int frames)
    {
        Input.SetKey(key, true);
        Engine.RunFrames(frames);
        Input.SetKey(key, false);
        Engine.Frame();
    }

    /// <summary>Typed text reaches the scripts' keyboard input, and replaces the text of the shown text field.</summary>
    public static void Type(string text)
    {
        // Only the first active InputField in Engine.All's order gets the text. With none shown,
        // the text still goes to Input.Type.
        InputField field = Engine.All<InputField>().FirstOrDefault(f => f.gameObject.activeInHierarchy);
        if (field != null) field.text = text;
        Input.Type(text);
        Engine.Frame();
    }

    public static void Show(string name)
    {
        GameObject go = Engine.FindAny(name);
        if (go == null) { Console.WriteLine(name + ": none"); return; }
        // The first of Text, TextMesh and InputField the object has supplies the text; ?. turns a
        // missing component into null so the chain moves on. With none of the three, no quoted
        // text is printed.
        string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMesh>()?.text ?? go.GetComponent<InputField>()?.text;
        Console.WriteLine(name + ": " + (go.activeInHierarchy ? "shown" : "hidden") + (text != null ? " \"" + text + "\"" : "")
            + " at " + go.transform.position + " turned " + go.transform.eulerAngles);
    }
}
