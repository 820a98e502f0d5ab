using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[ Serializable ]
public class Database<TKey, TValue> : ICollection<KeyValuePair<TKey, TValue>>, ISerializationCallbackReceiver where TValue : IDatabaseItem<TKey>
{
    [ SerializeField, NonReorderable          ] List<TValue> _entries;
    [ SerializeField, NonReorderable, GreyOut ] List<TKey>     _keys;

    Dictionary<TKey, TValue> _mappedData;

    /// <summary>
    /// Count and All reflect the lookup table, not the serialized entry list.
    /// </summary>
    public int     Count => _mappedData.Count;
    public TValue[] All   => _mappedData.Select( element => element.Value ).ToArray();

    public TValue this[ TKey key ]
    {
        get => _mappedData[ key ];
        set => _mappedData[ key ] = value;
    }

    /// <summary>
    /// Adds an entry. This entry will be referenced by its key.
    /// </summary>
    /// <param name="value"></param>
    public void Add( TValue value )
    {
        // Throws if an item with the same key is already stored.
        _mappedData.Add( value.Key, value );
    }

    public bool Remove( TKey key )
    {
        if ( _mappedData.ContainsKey( key ) )
        {
            _mappedData.Remove( key );
            _entries?.RemoveAll( element => EqualityComparer<TKey>.Default.Equals( element.Key, key ) );
            return true;
        }

        return false;
    }

    /// <summary>
    /// Clears internal dictionary and then manually adds the keys of the entries into it. We use this to sync the entries visible
    /// in the inspector with our internal dictionary.
    /// </summary>
    public void ForceRefresh()
    {
        _keys.Clear();
        _mappedData = new Dictionary<TKey, TValue>();

        // Keys are rebuilt from the entries in entry order, one per entry, so the reload below
        // pairs each key with its entry.
        _entries?.Loop( element =>
                        {
                            _keys.Add( element.Key );
                        } );

        OnAfterDeserialize();
    }

    public void OnBeforeSerialize()
    {
        // Values added at runtime are appended to the entries, then keys are rebuilt from the
        // entries in entry order, one per entry, so each key stays at its entry's index.
        _keys.Clear();

        _mappedData?.Loop( kvp =>
                           {
                               if ( !_entries.Contains( kvp.Value ) ) _entries.Add( kvp.Value );
                           } );

        _entries?.Loop( element => _keys.Add( element.Key ) );
    }

    public void OnAfterDeserialize()
    {
        _mappedData = new Dictionary<TKey, TValue>();

        // Keys and entries are paired by list index, so the two lists must stay in the same order;
        // items beyond the shorter list are left out of the lookup table, and of a repeated key the
        // last entry wins, as a value set at runtime is appended after the one it replaced.
        int minimum = Mathf.Min( _entries?.Count ?? 0, _keys?.Count ?? 0 );

        for ( int i = 0; i < minimum; i++ )
        {
            _mappedData[ _keys[ i ] ] = _entries[ i ];
        }
    }

#region Interface Implementation

    public bool IsReadOnly => false;

    public bool Contains( KeyValuePair<TKey, TValue> item )
    {
        return _mappedData.Contains( item );
    }

    public void Add( KeyValuePair<TKey, TValue> item )
    {
        Add( item.Value );
    }

    /// <summary>
    /// Only the key is matched; the value in the pair is not compared.
    /// </summary>
    public bool Remove( KeyValuePair<TKey, TValue> item )
    {
        return Remove( item.Key );
    }

    public void Clear()
    {
        _mappedData = new Dictionary<TKey, TValue>();
        _entries?.Clear();
    }

    void ICollection<KeyValuePair<TKey, TValue>>.CopyTo( KeyValuePair<TKey, TValue>[] array, int arrayIndex )
    {
        ( (ICollection<KeyValuePair<TKey, TValue>>) _mappedData ).CopyTo( array, arrayIndex );
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => _mappedData.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => _mappedData.GetEnumerator();

#endregion
}
