/*
 * Runs the best-move generator over a copy of the level files in which one line of the easy 4x4
 * file is altered. It expects exactly one log line, naming level 2 and location 3, besides 18
 * "Done!!" lines. It then checks that two WriteFile calls append both entries to one file in the
 * data folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GenBestMoveDataTests : SceneTest
{
    [Fact]
    public void ScanLogsOddLayoutCellsAndWriteFileAppends()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        foreach (string file in Directory.GetFiles(Resources.folder, "Levels_*"))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        string easy = Path.Combine(folder, "Levels_4x4_Easy.txt");
        string[] lines = File.ReadAllLines(easy);
        lines[6] = "bbbxbbbbbbbbbbbb";
        File.WriteAllLines(easy, lines);
        // Resources.folder is static, so the generator run below reads the altered copy.
        Resources.folder = folder;

        Program.Main(new[] { "GenBestMoveData" });
        string[] logged = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(new[] { "File:Levels_4x4_Easy,Level:2,location:3!=b" }, logged.Where(l => l != "Done!!"));
        Assert.Equal(18, logged.Count(l => l == "Done!!"));

        GenBestMoveData gen = GameObject.Find("GenBestMoveData").GetComponent<GenBestMoveData>();
        gen.WriteFile("RRU", 3, "Levels_4x4_Easy 1");
        gen.WriteFile("L", 1, "Levels_4x4_Easy 2");
        Assert.Equal("Levels_4x4_Easy 1(3): {RRU}\n\nLevels_4x4_Easy 2(1): {L}\n\n",
            File.ReadAllText(Application.persistentDataPath + "/RunBestMoveData.txt"));
    }
}
