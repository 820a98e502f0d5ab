using System;

/// <summary>
/// A state knows its key and the states it may move to; ChangeState asks its machine for the move.
/// </summary>
public abstract class State<TKey>
{
    public abstract TKey Key { get; }

    public abstract TKey[] Transitions { get; }

    public event Action<TKey> ChangeRequested;

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }

    public void ChangeState(TKey key)
    {
        ChangeRequested?.Invoke(key);
    }
}
