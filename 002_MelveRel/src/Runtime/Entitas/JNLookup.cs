/*
 * Maps types to integer indices: the constructor runs subclass BindIndex, then BindType, which
 * fills the table that GetIndex reads.
 */
using System;
using MelveRel.Runtime.Util.Types;

namespace MelveRel.Runtime.Entitas;

public abstract class JNLookup
{
    readonly KeyValue<int, Type> _types = new();

    int _index;

    public JNLookup()
    {
        BindIndex();
        BindType(_types);
    }

    public int Count => _index;

    public int GetIndex(Type type)
    {
        return _types.Value2Key(type);
    }

    public int GetIndex<T>()
    {
        return _types.Value2Key(typeof(T));
    }

    /// <summary>
    /// Returns the value before incrementing, so Count tracks the calls made.
    /// </summary>
    public int Next()
    {
        return _index++;
    }

    protected abstract void BindIndex();
    protected abstract void BindType(KeyValue<int, Type> types);
}
