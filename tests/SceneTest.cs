using System;
using System.IO;
using UnityEngine;

// Each test plays the example's Level scene with a fresh save folder, and reads what it printed.
public abstract class SceneTest
{
    protected readonly StringWriter output = new StringWriter();
    protected LevelScene scene;

    protected SceneTest()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        Console.SetOut(output);
    }

    protected LevelControl control => scene.control;

    protected void Start(int level) => scene = LevelScene.Load(level);

    protected void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            scene.Command(command);
            scene.Settle();
        }
    }

    // Plays solution letters as arrow keys.
    protected void Play(string moves)
    {
        foreach (char c in moves.ToUpperInvariant())
            Do(c switch { 'U' => "UpArrow", 'D' => "DownArrow", 'L' => "LeftArrow", _ => "RightArrow" });
    }

    // Levels 1 and 70 are one push from done; level 2 has boxes for the moving rules.
    protected static void UseTestLevels()
    {
        Resources.folder = Directory.CreateTempSubdirectory().FullName;
        const string onePush = "\n\n#####\n#@$.#\n#####\n\n\nR\n\n";
        File.WriteAllText(Path.Combine(Resources.folder, "ChallengeLevels.txt"),
            "Level 1" + onePush + "Level 2\n\n#######\n#     #\n#@$$. #\n# $.  #\n#.    #\n#######\n\n\nR\n\nLevel 70" + onePush);
    }
}
