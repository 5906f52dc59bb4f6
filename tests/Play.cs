using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install: an empty data folder, the engine reset, the menu loaded.
/// </summary>
public abstract class Play {
    protected Play() {
        string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        LevelDescriptions.path = Path.Combine(folder, "LevelsInfo.xml");
        XXML1.path = Path.Combine(folder, "LevelX.xml");
        EngineHost.Reset();
        Assert.Null(Host.Start("MainMenu"));
    }

    protected static void Do(params string[] commands) {
        foreach (string command in commands) Assert.Null(Host.Execute(command));
    }
}
