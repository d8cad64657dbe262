using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the example program, driven by its commands, with what it prints captured. The
/// game's static state is reset first, as a new process would start.
/// </summary>
public sealed class Session : IDisposable
{
    private readonly StringWriter m_Out = new StringWriter();
    private readonly TextWriter m_Console = Console.Out;

    /// <summary>
    /// The game's static fields, and the entries of those that hold a dictionary, as they stand
    /// before any of its code has run.
    /// </summary>
    private static readonly (FieldInfo Field, object Value, DictionaryEntry[] Entries)[] s_Initial = typeof(Game).Assembly.GetTypes()
        .Where(t => !t.Name.StartsWith("<") && !t.ContainsGenericParameters)
        .SelectMany(t =>
        {
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly);
        })
        .Select(f => (f, f.GetValue(null), Entries(f.GetValue(null) as IDictionary))).ToArray();

    private static DictionaryEntry[] Entries(IDictionary dictionary)
    {
        return dictionary?.Keys.Cast<object>().Select(key => new DictionaryEntry(key, dictionary[key])).ToArray();
    }

    public string DataPath { get; }
    public ExampleHost Host { get; }

    public Session(string dataPath = null)
    {
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("heli").FullName;
        foreach (var (field, value, entries) in s_Initial)
        {
            if (value is IDictionary dictionary)
            {
                dictionary.Clear();
                foreach (DictionaryEntry entry in entries)
                    dictionary.Add(entry.Key, entry.Value);
            }
            field.SetValue(null, value);
        }
        Console.SetOut(m_Out);
        Host = new ExampleHost(DataPath);
    }

    /// <summary>
    /// All that the program has printed.
    /// </summary>
    public string Output => m_Out.ToString();

    /// <summary>
    /// Runs the commands and returns what they printed.
    /// </summary>
    public string Run(params string[] commands)
    {
        int start = m_Out.GetStringBuilder().Length;
        foreach (var command in commands)
            Host.Execute(command);
        return m_Out.ToString().Substring(start);
    }

    /// <summary>
    /// A player who has started once: the save exists and the main menu shows its start screen.
    /// </summary>
    public static Session Returning()
    {
        var session = new Session().Restart();
        session.Run("wait 0.1");
        return session;
    }

    /// <summary>
    /// A returning player who has unlocked the level and started it from the map.
    /// </summary>
    public static Session InLevel(int number)
    {
        var session = Returning();
        Player.SetLevelUnlocked(number - 1);
        session.StartLevel(number);
        return session;
    }

    /// <summary>
    /// From the start screen through the map into the level, past its countdown.
    /// </summary>
    public string StartLevel(int number)
    {
        return Run("click NextButton", "wait 0.3", "click NextButton", "wait 0.3", "click Level" + number, "wait 3.5");
    }

    /// <summary>
    /// The value of the first line of `show` that starts with the label, or null.
    /// </summary>
    public string Shown(string label)
    {
        var line = Run("show").Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(label));
        return line?.Substring(label.Length).Trim();
    }

    /// <summary>
    /// Quits, then starts the program again on the same save folder.
    /// </summary>
    public Session Restart()
    {
        Run("quit");
        Dispose();
        return new Session(DataPath);
    }

    public void Dispose()
    {
        Console.SetOut(m_Console);
    }
}
