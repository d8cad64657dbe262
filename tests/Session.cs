using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

    public string DataPath { get; }
    public ExampleHost Host { get; }

    public Session(string dataPath = null)
    {
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("heli").FullName;
        foreach (var type in typeof(Game).Assembly.GetTypes().Where(t => !t.Name.StartsWith("<") && !t.ContainsGenericParameters))
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }
        Console.SetOut(m_Out);
        Host = new ExampleHost(DataPath);
    }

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
