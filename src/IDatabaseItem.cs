/// <summary>
/// Gives an entry the key that a database files it under.
/// </summary>
public interface IDatabaseItem<TKey>
{
    TKey Key { get; }
}
