/*
 * Plain holder for one configuration entry: a name, file name, file path, source path and the
 * plugin and converter info it refers to, all filled in by whoever creates it.
 */
using System;
using TagConverterDll.Interfaces;
namespace TagConverterDll
{
    public sealed class ConfigurationInfo : IConfigurationInfo
    {
        public ConfigurationInfo()
        {
        }

        public String Name
        {
            get;
            set;
        }

        public String FileName
        {
            get;
            set;
        }

        public String FilePath
        {
            get;
            set;
        }

        public String SourcePath
        {
            get;
            set;
        }

        public IPluginInfo PluginInfo
        {
            get;
            set;
        }

        public IConverterInfo ConverterInfo
        {
            get;
            set;
        }
    }
}
