using System;

/// <summary>
/// One save file: each chunk as JSON beside the name of its type.
/// </summary>
[Serializable]
public struct SaveFileData
{
    public string Title;
    public string[] Data;
    public string[] Types;
}
