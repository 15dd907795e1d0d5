using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the start program does, in a fresh world with the game's statics
/// as a new process has them, and in its own working folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    static Dictionary<FieldInfo, object> initialStatics;
    readonly List<string> folders = new List<string>();
    readonly StringWriter output = new StringWriter();

    /// <summary>Starts the game; `prepareFolder` may first write its files into the new working folder.</summary>
    protected void Start(Action<string> prepareFolder = null)
    {
        initialStatics ??= typeof(mainMenu).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => Copy(f.GetValue(null)));
        foreach (var pair in initialStatics) pair.Key.SetValue(null, Copy(pair.Value));
        folders.Add(Directory.CreateTempSubdirectory("game").FullName);
        Directory.SetCurrentDirectory(folders.Last());
        prepareFolder?.Invoke(Directory.GetCurrentDirectory());
        Engine.Reset();
        SteamUserStats.ResetAllStats(true);
        UnityEngine.Random.InitState(7);
        Commands.Out = output;
        Console.SetOut(output);
        Scenes.Register();
        Engine.LoadScene(0);
    }

    public void Dispose()
    {
        Directory.SetCurrentDirectory(Path.GetTempPath());
        foreach (var folder in folders) Directory.Delete(folder, true);
    }

    static object Copy(object value) => value is Array a ? a.Clone() : value;

    /// <summary>Runs typed commands and returns what they printed; no script may throw.</summary>
    protected string Run(params string[] lines)
    {
        output.GetStringBuilder().Clear();
        foreach (var line in lines) Commands.Run(line);
        Assert.Empty(Engine.errors);
        Assert.DoesNotContain("error:", output.ToString());
        return output.ToString();
    }

    protected static GameObject Find(string path) => Commands.Resolve(path);
    protected static T Get<T>(string path) => Find(path).GetComponent<T>();

    /// <summary>Starts with a progress file whose first `snowflakes` badges are earned.</summary>
    protected void StartWith(int snowflakes) =>
        Start(folder => File.WriteAllLines(Path.Combine(folder, "gameprogress.avarice"), Enumerable.Range(0, 103).Select(i => (i < snowflakes && i < 84).ToString())));

    /// <summary>Skips the splash and goes into a level from level select, as a player would.</summary>
    protected void StartLevel(int level) =>
        Run("press Space", "wait 0.5", "call Canvas/Main Menu mainMenu.GoLevelSelect", "wait 0.1", $"call Canvas/Level Select levelSelect.LoadLevel {level}", "wait 1");

    /// <summary>Changes one option on the title's options panel and closes it, which saves.</summary>
    protected void ChangeOption(string panel, string member, string value) =>
        Run("press Space", "wait 0.5", "call Canvas/Main Menu mainMenu.GoOptions", $"call {Options} optionsMenu.Go{panel}",
            $"set {Options}/{panel}/{member} {value}", $"call {Options} optionsMenu.Back", $"call {Options} optionsMenu.Back");

    protected void Kill(string enemy) => Run($"call {enemy} healthMessenger.takeDamage true 0,0,1");
    protected static int Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    protected const string Options = "Canvas/Options MUST START VISIBLE";
    protected const string Fader = "_LEVEL FADER AND MUSIC PLAYER_(Clone)";
}
