using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the game's scripts: loads a scene, steps frames (60 a second) and hands
/// the player's keys, axes, clicks and control values to the scripts, one command a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "Heart");
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            string output = Run(line);
            if (output.Length > 0) Console.Write(output);
        }
    }

    /// <summary>A fresh engine with the scene loaded.</summary>
    public static void Start(string scene)
    {
        Engine.Reset();
        Scenes.Register();
        Engine.Load(scene);
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return string.Empty;
        string rest = string.Join(" ", words, 1, words.Length - 1);
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                return string.Empty;
            case "press":
                Input.Press(rest);
                Engine.Frame();
                return string.Empty;
            case "axis":
                int split = rest.LastIndexOf(' ');
                Input.SetAxis(rest.Substring(0, split), float.Parse(rest.Substring(split + 1), CultureInfo.InvariantCulture));
                return string.Empty;
            case "click":
                return Click(rest);
            case "set":
                return Set(rest);
            case "show":
                return Show();
        }
        return "unknown command: " + words[0] + "\n";
    }

    public static void Wait(float seconds)
    {
        for (int frames = (int)Math.Round(seconds * 60f); frames > 0 && !Engine.quit; frames--) Engine.Frame();
    }

    /// <summary>The longest leading run of words that names an active object; the rest follows it.</summary>
    static GameObject Target(string text, out string rest)
    {
        string[] words = text.Split(' ');
        for (int n = words.Length; n > 0; n--)
        {
            GameObject go = GameObject.Find(string.Join(" ", words, 0, n));
            if (go == null) continue;
            rest = string.Join(" ", words, n, words.Length - n);
            return go;
        }
        rest = null;
        return null;
    }

    /// <summary>
    /// A UI button: the public method of the script on the object that has it; Script.Method
    /// names the script where two have the method.
    /// </summary>
    static string Click(string text)
    {
        string rest;
        GameObject go = Target(text, out rest);
        if (go == null) return "no active object in: " + text + "\n";
        string[] parts = rest.Split(new[] { ' ' }, 2);
        string[] names = parts[0].Split('.');
        foreach (Component c in Resources.FindObjectsOfTypeAll<MonoBehaviour>())
        {
            if (c.gameObject != go || (names.Length == 2 && c.GetType().Name != names[0])) continue;
            MethodInfo method = c.GetType().GetMethod(names[names.Length - 1], BindingFlags.Instance | BindingFlags.Public);
            if (method == null || method.GetParameters().Length != parts.Length - 1) continue;
            object[] args = null;
            if (parts.Length == 2) args = new[] { Convert.ChangeType(parts[1], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            try
            {
                IEnumerator routine = method.Invoke(c, args) as IEnumerator;
                if (routine != null) ((MonoBehaviour)c).StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                return e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n";
            }
            return string.Empty;
        }
        return "no method " + rest + " on " + go.name + "\n";
    }

    /// <summary>A UI control: an InputField's text, a Slider's value or a Dropdown's value.</summary>
    static string Set(string text)
    {
        string value;
        GameObject go = Target(text, out value);
        if (go == null) return "no active object in: " + text + "\n";
        if (go.GetComponent<InputField>() != null) go.GetComponent<InputField>().text = value;
        else if (go.GetComponent<Slider>() != null) go.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (go.GetComponent<Dropdown>() != null) go.GetComponent<Dropdown>().value = int.Parse(value);
        else return go.name + " is not a control\n";
        return string.Empty;
    }

    /// <summary>The scene, the enabled canvases, the visible texts and what OnGUI drew.</summary>
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        s.Append("scene " + SceneManager.GetActiveScene().name + " at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s\n");
        foreach (Canvas canvas in Resources.FindObjectsOfTypeAll<Canvas>())
            if (canvas.isActiveAndEnabled) s.Append("canvas " + canvas.name + "\n");
        foreach (Text text in Resources.FindObjectsOfTypeAll<Text>())
            if (text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text) && Visible(text.transform)) s.Append("text " + text.name + ": " + text.text + "\n");
        foreach (string drawn in GUI.drawn) s.Append("gui " + drawn + "\n");
        return s.ToString();
    }

    static bool Visible(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t.GetComponent<Canvas>() != null) return t.GetComponent<Canvas>().enabled;
        return true;
    }
}
