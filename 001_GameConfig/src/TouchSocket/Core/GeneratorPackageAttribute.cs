/*
 * Marker attribute for classes or structs, kept in metadata only when Debug is defined.
 */
using System;
using System.Diagnostics;

namespace TouchSocket.Core;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
[Conditional("Debug")]
internal class GeneratorPackageAttribute : Attribute
{
    public GeneratorPackageAttribute()
    {
    }
}
