/// <summary>
/// A chunk of save data; JsonUtility writes and reads its serialized fields.
/// </summary>
public interface ISaveableData
{
}
