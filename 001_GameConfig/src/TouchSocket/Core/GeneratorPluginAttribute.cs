using System;
using System.Diagnostics;

namespace TouchSocket.Core;

/// <summary>
/// GeneratorPluginAttribute
/// </summary>
[Conditional("Debug")]
internal class GeneratorPluginAttribute : Attribute
{
    /// <summary>
    /// GeneratorPluginAttribute
    /// </summary>
    public GeneratorPluginAttribute(string pluginName)
    {
        // The name is stored as passed; empty or null names are not rejected here.
        this.PluginName = pluginName;
    }

    /// <summary>
    /// 插件名称
    /// </summary>
    public string PluginName { get; set; }
}
