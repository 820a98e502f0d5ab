/*
 * Saves and loads named files through SaveFileUtility and announces each step through static
 * events. Load rebuilds each stored chunk from its type name and JSON and raises DataChunkLoaded
 * for each one. It then keeps the file as the current save and raises FileLoaded. SaveLoaded is
 * true once that save has a non-empty Title.
 */
using System;
using UnityEngine;

public static class SaveController
{
    private static SaveFileData _currentSave;
    
    public static bool SaveLoaded => !string.IsNullOrEmpty(_currentSave.Title);

    
    public static event Action<Type, object> DataChunkLoaded;
    public static event Action<string> FileSaved;
    public static event Action<string> FileLoaded;


    public static void Save(string saveName, ISaveableData[] data)
    {
        SaveFileUtility.Save(saveName, data);

        FileSaved?.Invoke(saveName);
    }
    
    
    public static void Load(string saveName)
    {
        var saveFileData = SaveFileUtility.Load(saveName);

        for (int i = 0; i < saveFileData.Data.Length; i++)
        {
            // Types[i] pairs with Data[i]; Type.GetType returns null for a name it cannot resolve.
            var objectType = Type.GetType(saveFileData.Types[i]);
            var obj = JsonUtility.FromJson(saveFileData.Data[i], objectType);
            
            DataChunkLoaded?.Invoke(objectType, obj);
        }

        _currentSave = saveFileData;
        FileLoaded?.Invoke(saveName);
    }
}
