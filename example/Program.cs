using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The host's part: builds the scene, wakes it, then runs the commands typed on standard input,
// one a line, until the input ends or the game quits.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
bool quit = false;
Application.quitting += () => quit = true;
Scene.Build();
string line;
while (!quit && (line = Console.ReadLine()) != null)
{
    try
    {
        Commands.Run(line);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
    }
}

/// <summary>
/// The start's commands: press, release, mouse, click, call, wait and show.
/// </summary>
public static class Commands
{
    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0])
        {
            case "press": EngineHost.Press(Enum.Parse<KeyCode>(words[1])); break;
            case "release": EngineHost.Release(Enum.Parse<KeyCode>(words[1])); break;
            case "mouse": EngineHost.Click(int.Parse(words[1])); break;
            case "wait": EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
            case "click":
                Button button = Find(words[1]).GetComponent<Button>();
                if (button.interactable) button.onClick.Invoke();
                else Console.WriteLine(words[1] + " is not interactable");
                break;
            case "call": Call(Find(words[1]), words[2], words.Length > 3 ? words[3] : null); break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
    }

    static GameObject Find(string name)
    {
        return GameObject.Find(name) ?? throw new ArgumentException("no object named " + name);
    }

    /// <summary>
    /// What a UI control's listener does: the public method of that name on the object's components,
    /// or on the object itself, with the argument converted to its parameter's type.
    /// </summary>
    static void Call(GameObject target, string method, string arg)
    {
        foreach (object o in target.GetComponents<Component>().Cast<object>().Append(target))
            foreach (MethodInfo m in o.GetType().GetMethods().Where(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1)))
            {
                object[] args;
                try
                {
                    args = arg == null ? new object[0] : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                }
                catch (FormatException)
                {
                    continue;
                }
                object result = m.Invoke(o, args);
                if (m.ReturnType != typeof(void)) Console.WriteLine(result);
                return;
            }
        Console.WriteLine("no method " + method + " on " + target.name);
    }

    /// <summary>
    /// Every Text and TextMesh as "name: text", "(hidden)" where its object is inactive, then the bus.
    /// </summary>
    static void Show()
    {
        foreach (GameObject g in EngineHost.Objects)
        {
            string text = g.GetComponent<Text>()?.text ?? g.GetComponent<TextMesh>()?.text;
            if (text != null) Console.WriteLine(g.name + ": " + (g.activeInHierarchy ? text.Replace("\n", " ") : "(hidden)"));
        }
        PlayerController bus = GameController.Instance.playerController;
        Console.WriteLine("bus: " + (bus == null ? "none" : bus.transform.position.ToString()));
    }
}
