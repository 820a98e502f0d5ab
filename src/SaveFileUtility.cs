/*
 * Writes a save as one JSON file named after the save under the persistent data path. Each chunk
 * becomes its own JSON string beside its type's assembly-qualified name, and Load returns them
 * still as strings.
 */
using System.IO;
using System.Linq;
using UnityEngine;

public static class SaveFileUtility
{
    public static void Save(string saveName, ISaveableData[] data)
    {
        var saveFileData = new SaveFileData
        {
            Title = saveName,
            Data = data.Select(chunk => JsonUtility.ToJson(chunk)).ToArray(),
            // Assembly-qualified, so Type.GetType finds the chunk's type from any assembly.
            Types = data.Select(chunk => chunk.GetType().AssemblyQualifiedName).ToArray()
        };

        // The folder is created first, so a first save doesn't fail for lack of it.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(GetPath(saveName), JsonUtility.ToJson(saveFileData));
    }

    public static SaveFileData Load(string saveName)
    {
        return JsonUtility.FromJson<SaveFileData>(File.ReadAllText(GetPath(saveName)));
    }

    private static string GetPath(string saveName) => Path.Combine(Application.persistentDataPath, saveName + ".save");
}
