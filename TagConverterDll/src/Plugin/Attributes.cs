using System;

namespace TagConverterDll
{
    /// <summary>
    /// Marks the class of a plug-in that implements IPlugin. Its GUID is the one of the plug-in's
    /// PluginInfo class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class Plugin : Attribute
    {
        public Plugin(string guid) { Id = new Guid(guid); }
        public Guid Id { get; private set; }
    }

    /// <summary>
    /// Marks the IPluginInfo class that the Plugins loader finds in a DLL of the Plugins folder.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginInfo : Attribute
    {
        public PluginInfo(string guid) { Id = new Guid(guid); }
        public Guid Id { get; private set; }
    }

    /// <summary>
    /// Marks a converter class (IConverter). Its GUID is the one of the converter's ConverterInfo.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class Converter : Attribute
    {
        public Converter(string guid) { Id = new Guid(guid); }
        public Guid Id { get; private set; }
    }

    /// <summary>
    /// Marks the IConverterInfo class that describes a converter in the main window.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConverterInfo : Attribute
    {
        public ConverterInfo(string guid) { Id = new Guid(guid); }
        public Guid Id { get; private set; }
    }
}
