using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program afresh for each test, through the example's scenes and commands, with
/// player prefs of its own and a seeded Random
/// </summary>
public abstract class Play : IDisposable
{
    protected const string Menu = "/MainMenu", Game = "/Game";
    protected const string MenuSettings = "/Canvas/SettingsPanel/Table/Content/", GameSettings = "/Canvas_Front/SettingsPanel/Table/Content/";

    protected Play()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "bubbles-test-" + Guid.NewGuid() + ".txt");
        Restart();
    }

    // As a new start of the program: every object gone, the prefs read back from their file
    protected static string Restart()
    {
        EngineHost.Reset();
        PlayerPrefs.Load();
        UnityEngine.Random.InitState(7);
        return Program.Start(720, 1280);
    }

    protected static string Run(params string[] commands)
    {
        string shown = null;
        foreach (string command in commands)
        {
            shown = Program.Run(command);
        }
        return shown;
    }

    protected static string Text(string path) => EngineHost.Find(path).GetComponent<Text>().text;

    protected static bool Shown(string path) => EngineHost.Find(path).activeInHierarchy;

    protected static GameObject Bubble(int column, int row) => EngineHost.Find(column + "_" + row);

    // Lays out the board by the bubbles' colour tags, where there are bubbles
    protected static void Lay(Func<int, int, string> colour)
    {
        for (int column = 0; column < 10; column++)
        {
            for (int row = 0; row < 16 && Bubble(column, row) != null; row++)
            {
                Bubble(column, row).tag = colour(column, row);
            }
        }
    }

    // No two neighbours share a colour, and red is not used
    protected static string Stripes(int column, int row) => new[] { "green", "blue", "yellow" }[(column + row) % 3];

    public void Dispose() => File.Delete(PlayerPrefs.FilePath);
}
