// The player: registers the scene builders, starts the level named on the command line (menu by
// default) and reads commands from standard input, one a line. At the end of its input it quits as
// Application.Quit does.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Engine.LoadLevelNow(args.Length > 0 ? args[0] : "menu");
        string line;
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
            Command(line);
        Application.Quit();
    }

    // Carries out one command: wait S, click TEXT, toolbar N, set LABEL VALUE, key NAME, mouse,
    // show, objects [PREFIX], quit.
    public static void Command(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "click":
                GUI.Click(rest);
                break;
            case "toolbar":
                GUI.SelectToolbar(int.Parse(rest));
                break;
            case "set":
                int space = rest.LastIndexOf(' ');
                GUI.SetSlider(rest.Substring(0, space), float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture));
                break;
            case "key":
                Input.Press(rest);
                break;
            case "mouse":
                Input.Click();
                break;
            case "show":
                foreach (GUI.Control control in GUI.LastPass)
                    Console.WriteLine(control);
                break;
            case "objects":
                foreach (GameObject g in Engine.Objects().Where(g => g.name.StartsWith(rest)))
                    Console.WriteLine(g.name + " " + g.transform.position + " " + g.transform.eulerAngles + " " + g.transform.localScale);
                break;
            case "quit":
                Application.Quit();
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }
}
