// Stand-in for the studio kit's save data: the saved flags, read back from the file that
// GDK_SaveLoad.SaveProgress last wrote under Application.persistentDataPath.
using System.IO;
using System.Text.Json;
using UnityEngine;

public class SaveData
{
    private static SaveData instance;

    static SaveData() => Application.quitting += () => instance = null;

    public static SaveData Instance => instance ??= GDK_SaveLoad.Load();

    public bool Vibration { get; set; } = true;

    public bool Sound { get; set; }
}

public static class GDK_SaveLoad
{
    private static string FilePath => Path.Combine(Application.persistentDataPath, "savedata.json");

    public static void SaveProgress() => File.WriteAllText(FilePath, JsonSerializer.Serialize(SaveData.Instance));

    internal static SaveData Load() =>
        File.Exists(FilePath) ? JsonSerializer.Deserialize<SaveData>(File.ReadAllText(FilePath)) : new SaveData();
}
