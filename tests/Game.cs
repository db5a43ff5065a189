// Starts the game as the player does, with its builders and loop, saved data in a new temporary
// folder and frames of a fixed length, and carries out the player's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    private static Dictionary<FieldInfo, object> firstValues;

    // Puts the scripts' static settings back to their first values, as a new process has them. A type
    // initializer runs only once a process, so the values are kept at the first call and put back.
    public static void ResetStatics()
    {
        firstValues ??= typeof(main_menu).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
        foreach (KeyValuePair<FieldInfo, object> first in firstValues)
            first.Key.SetValue(null, first.Value is System.Array array ? array.Clone() : first.Value);
    }

    public static string NewDataFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "creatures-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        return folder;
    }

    // Starts the level afresh; the saved data stay unless keepData is false.
    public static void Start(string level, bool keepData = false)
    {
        if (!keepData)
            NewDataFolder();
        Engine.Reset();
        ResetStatics();
        Scenes.Register();
        Time.captureFramerate = 25;
        Engine.LoadLevelNow(level);
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Program.Command(command);
    }

    // What the commands print.
    public static string Output(params string[] commands)
    {
        TextWriter saved = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Run(commands);
        }
        finally
        {
            Console.SetOut(saved);
        }
        return output.ToString();
    }

    // A random genome cut down to its body, so that its creature has no limbs that intersect.
    public static Genome Body(float fitness)
    {
        Genome genome = GenomeEvolver.generateGenome(1, 1, 0);
        ((GenomeLimb)genome.limbs[0]).limbs.Clear();
        genome.fitness = fitness;
        return genome;
    }

    public static T Find<T>(string name) where T : Component => (T)GameObject.Find(name).GetComponent(typeof(T));

    public static int Count(string name) => Engine.Objects().Count(g => g.name == name);
}
