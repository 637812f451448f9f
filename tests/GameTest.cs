using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: fresh engine, saved data and game statics, the host's scenes, and the
// printed lines captured.
public abstract class GameTest : IDisposable
{
    static readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    static GameTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        Scenes.Register();
    }

    protected GameTest()
    {
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
        Directory.CreateDirectory(dataPath);
        Console.SetOut(output);
        EngineHost.Reset();
        GameManagerScript.packageIndexToLoad = -1;
        GameManagerScript.levelIndexToLoad = -1;
        LineDrawer.lastSelectedToolIndex = 0;
        UserDataManager.unlockAllLevels = false;
        Languages.activeLanguage = Languages.ActiveLanguage.English;
    }

    public void Dispose()
    {
        Console.SetOut(console);
        EngineHost.Reset();
    }

    // Runs host commands; returns what they printed.
    protected string Run(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Commands.Run(command);
        }
        return output.ToString().Substring(start);
    }

    protected string Printed
    {
        get { return output.ToString(); }
    }

    protected void Menu()
    {
        EngineHost.LoadScene("MenuScene");
    }

    // The game scene for a level, as LoadingScript opens it.
    protected void Level(int package, int level)
    {
        UserDataManager.LoadData();
        GameManagerScript.packageIndexToLoad = package;
        GameManagerScript.levelIndexToLoad = level;
        EngineHost.LoadScene("EmptyGameScene");
        EngineHost.Run(0.1f);
    }

    // A drop from the game's own pool, still, as the spawner and bursts take them.
    protected static GameObject Drop(float x, float y, float z = 0f)
    {
        GameObject water = WaterPoolManager.instance.Instantiate(new Vector3(x, y, z), Quaternion.identity);
        water.GetComponent<ChipmunkBody>().velocity = Vector2.zero;
        return water;
    }

    protected static T Get<T>(string path) where T : Component
    {
        return GameObject.Find(path).GetComponent<T>();
    }
}
