// Starts the game as the player does, with its builders and loop, saved data in a new temporary
// folder and frames of a fixed length, and carries out the player's commands.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    private static readonly (FieldInfo field, object value)[] statics = typeof(main_menu).Assembly.GetTypes()
        .Where(t => !t.Name.StartsWith("<"))
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null)))
        .ToArray();

    // Puts the scripts' static fields back to their first values, as a new process has them.
    public static void ResetStatics()
    {
        foreach ((FieldInfo field, object value) in statics)
            field.SetValue(null, value is UnityScript.Lang.Array ? new UnityScript.Lang.Array() : value is System.Array a ? a.Clone() : value);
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
        Time.captureFramerate = 70;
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

    // Starts the level with bodies of these fitnesses saved in a new library; gives its folder.
    public static string StartWithLibrary(string level, params float[] fitnesses)
    {
        string folder = NewDataFolder();
        foreach (float fitness in fitnesses)
            GenomeStorage.saveSingle(Body(fitness));
        Start(level, keepData: true);
        return folder;
    }

    // A random genome cut down to its body, so that its creature has no limbs that intersect.
    public static Genome Body(float fitness)
    {
        Genome genome = GenomeEvolver.generateGenome(1, 1, 0);
        ((GenomeLimb)genome.limbs[0]).limbs.Clear();
        genome.fitness = fitness;
        return genome;
    }

    // A body with two default limbs in one place, so that its creature intersects itself and gets no limbs.
    public static Genome Crowded(float fitness)
    {
        Genome genome = Body(fitness);
        GenomeLimb root = (GenomeLimb)genome.limbs[0];
        root.limbs.Add(new GenomeLimb { Parent = root });
        root.limbs.Add(new GenomeLimb { Parent = root });
        return genome;
    }

    public static T Find<T>(string name) where T : Component => (T)GameObject.Find(name).GetComponent(typeof(T));

    public static int Count(string name) => Engine.Objects().Count(g => g.name == name);
}
