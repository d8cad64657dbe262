// The example that does the engine's part for the game's scripts: it builds the scenes in code
// (Scenes.cs), runs the frames of the engine stand-in and takes typed commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Reads commands from standard input, one line at a time, and hands each line to an ExampleHost
/// until input ends or Engine.IsQuitting turns true. The host's constructor starts the game in a
/// save folder and loads the main menu. Execute splits a line into words and sends it to one
/// action. Click and Touch feed pointer events straight to the handlers of named objects. Mouse and
/// Key change Input only. Each action ends with one call to Engine.Frame. Touch and Release share
/// m_Fingers, so a finger stays held across commands until it is released. Show prints the active
/// views as an indented tree.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Without an argument, the save folder is HeliGame under the user's local application data
        // folder. The first argument replaces that folder, and any further arguments are ignored.
        var dataPath = args.Length > 0 ? args[0] : Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "HeliGame");
        var host = new ExampleHost(dataPath);
        string line;
        // IsQuitting is checked before ReadLine, so no further line is read after a quit. ReadLine
        // returns null at the end of input, which also ends the loop.
        while (!Engine.IsQuitting && (line = Console.ReadLine()) != null)
            host.Execute(line);
        // This line is also reached when input simply runs out, so the game is told to quit even
        // when no quit command came.
        Application.Quit();
    }
}

/// <summary>
/// Starts the game with its save folder and carries out the commands, one a line.
/// </summary>
public sealed class ExampleHost
{
    /// <summary>
    /// Maps the name of each touched object to the finger index that holds it. Touch adds entries
    /// and Release removes them. Each held name gets its own index from 0 to 9.
    /// </summary>
    private readonly Dictionary<string, int> m_Fingers = new Dictionary<string, int>();

    public ExampleHost(string dataPath)
    {
        // CreateDirectory succeeds when the folder already exists, so a second start reuses the
        // same save folder.
        Directory.CreateDirectory(dataPath);
        Engine.Start(dataPath);
        // Register has to run before LoadScene, because it adds the MainMenu builder that is
        // loaded next.
        Scenes.Register();
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
    }

    public void Execute(string line)
    {
        // A null separator array splits on any white space, and empty entries are dropped. For
        // example, "  click   Play " gives the two words "click" and "Play".
        var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing, and no help text is printed for it.
        if (words.Length == 0)
            return;
        var command = words[0];
        try
        {
            // Each command also needs an exact word count. "click" alone, or "show all", falls
            // through to the usage line.
            if (command == "show" && words.Length == 1)
                Show();
            else if (command == "click" && words.Length == 2)
                Click<Button>(words[1]);
            else if (command == "toggle" && words.Length == 2)
                Click<Toggle>(words[1]);
            else if (command == "touch" && words.Length == 4)
                Touch(words[1], Number(words[2]), Number(words[3]));
            else if (command == "release" && words.Length == 2)
                Release(words[1]);
            else if (command == "mouse" && words.Length == 4 && (words[1] == "down" || words[1] == "up"))
                Mouse(words[1] == "down", Number(words[2]), Number(words[3]));
            else if (command == "key" && words.Length == 2 && Enum.TryParse(words[1], true, out KeyCode key))
                Key(key);
            else if (command == "wait" && words.Length == 2)
                Wait(Number(words[1]));
            else if (command == "quit" && words.Length == 1)
                Application.Quit();
            else
                Console.WriteLine("commands: show | click NAME | toggle NAME | touch NAME X Y | release NAME | mouse down|up X Y | key NAME | wait SECONDS | quit");
        }
        catch (FormatException)
        {
            // float.Parse in Number throws FormatException for a word such as "abc". The line is
            // then reported on the console instead of being logged as an error.
            Console.WriteLine("not a number in: " + line);
        }
        catch (Exception e)
        {
            // As in Unity, an exception in a handler is logged and the game goes on.
            Debug.LogError(e);
        }
    }

    static float Number(string word)
    {
        // The invariant culture makes "." the decimal point on any machine, so "2.5" always reads
        // as 2.5.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    void Wait(float seconds)
    {
        // Converts seconds into a frame count. With unscaledDeltaTime at 1/60, "wait 2" gives 120
        // frames. "wait 0" or a negative value still gives 1 frame because of Math.Max.
        int frames = Math.Max(1, (int)Math.Round(seconds / Time.unscaledDeltaTime));
        // The loop stops early if a frame starts a quit.
        for (int i = 0; i < frames && !Engine.IsQuitting; i++)
            Engine.Frame();
    }

    /// <summary>
    /// Presses and releases the first active one of that name that takes input, or else the first
    /// active one, which then ignores the click.
    /// </summary>
    void Click<T>(string name) where T : Selectable
    {
        // FindObjectsOfType skips inactive objects, so a button on a closed view is reported as
        // missing.
        var found = Object.FindObjectsOfType<T>().Where(s => s.name == name).ToList();
        if (found.Count == 0)
        {
            Console.WriteLine("no active " + typeof(T).Name.ToLowerInvariant() + " " + name);
            return;
        }
        // If two objects share a name and only one can take input, that one is chosen, whatever
        // order they were found in.
        var target = found.FirstOrDefault(s => s.IsInteractable()) ?? found[0];
        Console.WriteLine((target.IsInteractable() ? "clicked " : "not interactable: ") + name);
        // One event object serves down, up and click, sent in that order as a real press would
        // send them.
        var data = new PointerEventData();
        foreach (var handler in Handlers<IPointerDownHandler>(target))
            handler.OnPointerDown(data);
        foreach (var handler in Handlers<IPointerUpHandler>(target))
            handler.OnPointerUp(data);
        foreach (var handler in Handlers<IPointerClickHandler>(target))
            handler.OnPointerClick(data);
        // Like every other input command, the click ends with one Engine.Frame call before the
        // next line is read.
        Engine.Frame();
    }

    /// <summary>
    /// As Unity's event system, only components that are active and enabled get pointer events.
    /// </summary>
    static T[] Handlers<T>(Component target)
    {
        // Components that are not Behaviours have no enabled flag. They fail the pattern test, so
        // they are left out as well.
        return target.GetComponents<T>().Where(h => h is Behaviour b && b.enabled && b.gameObject.activeInHierarchy).ToArray();
    }

    /// <summary>
    /// Holds a finger at the offset from the object's centre: a pointer down on the first touch,
    /// and the finger stays in Input.touches until it is released.
    /// </summary>
    void Touch(string name, float x, float y)
    {
        // Only an object with a live pointer-down handler can be touched, such as a stick. A plain
        // image of the same name is passed over.
        var target = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name && Handlers<IPointerDownHandler>(t).Length > 0);
        if (target == null)
        {
            Console.WriteLine("nothing active to touch named " + name);
            return;
        }
        // Touching a name that is already held keeps its finger. The second touch only moves the
        // finger to the new offset.
        bool held = m_Fingers.TryGetValue(name, out int finger);
        if (!held)
        {
            // Takes the lowest free index. With fingers 0 and 2 held, a new name gets 1. An
            // eleventh name held at once makes First throw InvalidOperationException, which
            // Execute logs.
            finger = Enumerable.Range(0, 10).First(f => !m_Fingers.ContainsValue(f));
            m_Fingers[name] = finger;
        }
        // x and y are in the object's local space. For the left stick at (200, 200) with no
        // rotation and unit scale, "touch LeftStick 30 -10" puts the finger at (230, 190).
        Input.SetTouch(finger, target.TransformPoint(new Vector3(x, y, 0f)));
        // Only the first touch sends pointer down. The pointerId carries the finger, so handlers
        // can tell two fingers apart.
        if (!held)
            foreach (var handler in Handlers<IPointerDownHandler>(target))
                handler.OnPointerDown(new PointerEventData { pointerId = finger });
        Console.WriteLine("touching " + name + " at " + new Vector2(x, y));
        Engine.Frame();
    }

    void Release(string name)
    {
        // Remove both frees the name and yields its finger, so the next Touch can reuse that
        // index.
        if (!m_Fingers.Remove(name, out int finger))
        {
            Console.WriteLine("no finger on " + name);
            return;
        }
        Input.RemoveTouch(finger);
        // The object is looked up again by name. If no active handler is left, the finger is still
        // freed but no pointer-up is sent.
        var target = Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name && Handlers<IPointerUpHandler>(t).Length > 0);
        if (target != null)
            foreach (var handler in Handlers<IPointerUpHandler>(target))
                handler.OnPointerUp(new PointerEventData { pointerId = finger });
        Console.WriteLine("released " + name);
        Engine.Frame();
    }

    void Mouse(bool down, float x, float y)
    {
        // Unlike click and touch, this calls no handler. Only Input is changed, for code that
        // reads it.
        Input.SetMouse(down, new Vector3(x, y, 0f));
        Console.WriteLine("mouse " + (down ? "down" : "up") + " at " + new Vector2(x, y));
        Engine.Frame();
    }

    void Key(KeyCode key)
    {
        // Only a release is fed to Input, with no press before it. Code that waits for the key to
        // come up sees it on this frame.
        Input.ReleaseKey(key);
        Console.WriteLine("key " + key + " released");
        Engine.Frame();
    }

    /// <summary>
    /// The scene, every open view with its texts, buttons and toggles, and in a level the sticks
    /// and the helicopter.
    /// </summary>
    void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        // Only active views are found, so the closed views that Finish in Scenes deactivated stay
        // hidden until opened.
        foreach (var view in Object.FindObjectsOfType<View>())
        {
            Console.WriteLine(view.name);
            Describe(view.transform);
        }
        foreach (var stick in Object.FindObjectsOfType<Joystick>())
            Console.WriteLine("stick " + stick.name + string.Concat(stick.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => " " + t.name)));
        var heli = Object.FindObjectOfType<HeliController>();
        if (heli != null)
            Console.WriteLine("helicopter at " + heli.transform.position + ", heading " + heli.transform.rotation.eulerAngles.y.ToString("0", CultureInfo.InvariantCulture));
    }

    static void Describe(Transform parent)
    {
        foreach (Transform child in parent)
        {
            // An inactive child is skipped together with everything below it, because the
            // recursion is not entered.
            if (!child.gameObject.activeSelf)
                continue;
            var text = child.GetComponent<Text>();
            var button = child.GetComponent<Button>();
            var toggle = child.GetComponent<Toggle>();
            if (text != null)
                Console.WriteLine("  " + child.name + ": " + text.text);
            if (button != null)
                Console.WriteLine("  [" + child.name + "]" + (button.IsInteractable() ? "" : " (disabled)"));
            if (toggle != null)
                Console.WriteLine("  (" + (toggle.isOn ? "x" : " ") + ") " + child.name);
            // A child with none of the three components is still shown in angle brackets if it has
            // an Image or has no children. Leaves such as FingerIndicator or an empty placeholder
            // therefore appear.
            if (text == null && button == null && toggle == null && (child.GetComponent<Image>() != null || child.childCount == 0))
                Console.WriteLine("  <" + child.name + ">");
            // The recursion prints nested items flat, all with the same two-space indent.
            Describe(child);
        }
    }
}
