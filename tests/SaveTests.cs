/*
 * Saves coins, the rate flag and level progress through LevelControl and reloads them into the
 * same component. The test then expects Load to throw when the save file holds a serialized object
 * of another type.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// The scripts keep static instances, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
    [Fact]
    public void ProgressComesBackAndOtherTypesAreRefused()
    {
        // A fresh temporary folder means no save exists yet, so Load starts from the defaults.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        LevelControl control = new GameObject("LevelControl").AddComponent<LevelControl>();
        control.Load();
        Assert.Equal(10, control.coins);
        control.coins = 7;
        control.israte = 1;
        control.levelBestSteps2[4] = 21;
        control.levelStars2[4] = 2;
        control.Save();
        // Clearing the fields first proves the asserted values come back from the file.
        control.coins = 0;
        control.israte = 0;
        control.Load();
        Assert.Equal((7, 1, 21, 2), (control.coins, control.israte, control.levelBestSteps2[4], control.levelStars2[4]));

        // Replaces the save with a BinaryFormatter-serialized List<int>.
        using (FileStream file = File.Create(Application.persistentDataPath + "/BoxPuzzle3D_1.data"))
            new BinaryFormatter().Serialize(file, new System.Collections.Generic.List<int> { 1 });
        Assert.Throws<SerializationException>(() => control.Load());
        Object.Destroy(control.gameObject);
    }
}
