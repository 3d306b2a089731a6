/*
 * Declares marker attributes that record an injection registration as a source type, a target type
 * and a key. GeneratorContainerAttribute and every subclass of BaseInjectAttribute are conditional
 * on the symbol Debug, so their uses are left out of compiled metadata unless that symbol is
 * defined where they are applied.
 */
using System;
using System.Diagnostics;

// ReSharper disable once CheckNamespace
namespace TouchSocket.Core;

[Conditional("Debug")]
internal class GeneratorContainerAttribute : Attribute
{
    public GeneratorContainerAttribute()
    {
    }
}

internal class BaseInjectAttribute : Attribute
{
    public Type FromType { get; set; }

    public Type ToType { get; set; }

    public string Key { get; set; }
}

/// <summary>
/// AllowMultiple lets one type carry several of these. With only a parameterless constructor,
/// FromType, ToType and Key are set as named arguments.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
[Conditional("Debug")]
internal class AutoInjectForSingletonAttribute : BaseInjectAttribute
{
    public AutoInjectForSingletonAttribute()
    {
    }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
[Conditional("Debug")]
internal class AutoInjectForTransientAttribute : BaseInjectAttribute
{
    public AutoInjectForTransientAttribute()
    {
    }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
[Conditional("Debug")]
internal class AddSingletonInjectAttribute : BaseInjectAttribute
{
    public AddSingletonInjectAttribute(Type fromType, Type toType, string key)
    {
        FromType = fromType;
        ToType = toType;
        Key = key;
    }

    /// <summary>
    /// Registers the type as both source and target, with a null key.
    /// </summary>
    public AddSingletonInjectAttribute(Type type)
        : this(type, type, default)
    { }

    /// <summary>
    /// Key stays null here.
    /// </summary>
    public AddSingletonInjectAttribute(Type fromType, Type toType)
        : this(fromType, toType, default)
    { }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
[Conditional("Debug")]
internal class AddTransientInjectAttribute : BaseInjectAttribute
{
    public AddTransientInjectAttribute(Type fromType, Type toType, string key)
    {
        FromType = fromType;
        ToType = toType;
        Key = key;
    }

    /// <summary>
    /// For example, typeof(X) gives FromType = ToType = X and Key = null.
    /// </summary>
    public AddTransientInjectAttribute(Type type)
        : this(type, type, default)
    { }

    public AddTransientInjectAttribute(Type fromType, Type toType)
        : this(fromType, toType, default)
    { }
}
