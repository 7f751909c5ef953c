// The start: stands in for Unity's player. Builds the first scene as its scene file would, runs
// the frame loop at a fixed step, turns typed lines on standard input into controller input and
// prints the game's log. Data files (settings.json, SaveData_Slot*.json) go to the working directory.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.StandIn;

public static class Program
{
    public const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        Scenes.Install();
        Scenes.LoadFirstScene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") break;
            try
            {
                Commands.Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        return 0;
    }
}

/// <summary>The typed commands: each sets the controller's state and runs frames.</summary>
public static class Commands
{
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "wait": Frames(Seconds(Number(words[1]))); break;
            case "click": DeviceInput.ClickButton = true; Frames(1); break;
            case "release": DeviceInput.ClickButton = false; Frames(1); break;
            case "back": DeviceInput.AppButton = true; Frames(1); DeviceInput.AppButton = false; Frames(1); break;
            case "touch":
                DeviceInput.IsTouching = true;
                DeviceInput.TouchPos = new Vector2(Number(words[1]), Number(words[2]));
                Frames(1);
                break;
            case "untouch": DeviceInput.IsTouching = false; Frames(1); break;
            case "swipe": Swipe(words[1] == "left" ? -1f : 1f); break;
            case "aim":
                DeviceInput.Orientation = Quaternion.Euler(-Number(words[2]), Number(words[1]), 0f);
                Frames(1);
                break;
            case "select": Select(line.Substring(line.IndexOf(' ') + 1)); Frames(1); break;
            case "slide": Slide(words[1], Number(words[2])); Frames(1); break;
            case "tree": foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) if (t.parent == null) Print(t, ""); break;
            default: throw new ArgumentException("unknown command: " + words[0]);
        }
    }

    /// <summary>A touch drag across the touchpad over a few frames, then the finger lifts.</summary>
    public static void Swipe(float direction)
    {
        DeviceInput.IsTouching = true;
        for (int i = 0; i <= 6; i++)
        {
            DeviceInput.TouchPos = new Vector2(0.5f + direction * 0.06f * i, 0.5f);
            Frames(1);
        }
        DeviceInput.IsTouching = false;
        Frames(1);
    }

    /// <summary>Presses the active UI button of that name, as the pointer's click on it would.</summary>
    public static void Select(string name)
    {
        foreach (UnityEngine.UI.Button button in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>())
        {
            if (button.name == name && button.isActiveAndEnabled)
            {
                button.onClick.Invoke();
                return;
            }
        }
        throw new ArgumentException("no active button named " + name);
    }

    /// <summary>Drags the active slider of that name to a value, as the pointer's drag on it would.</summary>
    public static void Slide(string name, float value)
    {
        foreach (UnityEngine.UI.Slider slider in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Slider>())
        {
            if (slider.name == name && slider.isActiveAndEnabled)
            {
                UnityEngine.EventSystems.PointerEventData pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                UnityEngine.EventSystems.ExecuteEvents.Execute(slider.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerDownHandler);
                slider.value = value;
                UnityEngine.EventSystems.ExecuteEvents.Execute(slider.gameObject, pointer, UnityEngine.EventSystems.ExecuteEvents.pointerUpHandler);
                return;
            }
        }
        throw new ArgumentException("no active slider named " + name);
    }

    /// <summary>Prints an object and its active children, one a line, indented.</summary>
    static void Print(Transform t, string indent)
    {
        if (!t.gameObject.activeInHierarchy) return;
        Console.WriteLine(indent + t.name);
        for (int i = 0; i < t.childCount; i++) Print(t.GetChild(i), indent + "  ");
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step(Program.FrameTime);
    }

    public static int Seconds(float seconds)
    {
        return Mathf.Max(1, Mathf.RoundToInt(seconds / Program.FrameTime));
    }

    static float Number(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}
