/*
 * Discovers plugin descriptions in DLLs from a Plugins folder beside this assembly and creates
 * plugins by id. PluginInfos scans the folder once and caches the result, and both Lookup methods
 * go through it, so the first lookup triggers the scan. A plugin is found by first matching its
 * description's id, then searching the description's own assembly for a type marked with a Plugin
 * attribute carrying the same id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    class Plugins : IPlugins
    {
        /// <summary>
        /// Null until the first read of PluginInfos; afterwards the cached array, which is never
        /// rebuilt even if the folder changes.
        /// </summary>
        private IPluginInfo[] m_PluginInfos;

        public Plugins()
        {
        }

        public IPluginInfo[] PluginInfos
        {
            get
            {
                if(m_PluginInfos==null)
                {
                    List<IPluginInfo> plugInInfos = new List<IPluginInfo>();
                    String plugInDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/" + "Plugins";
                    // A missing folder gives an empty array, not null.
                    if(Directory.Exists(plugInDirectory))
                    {
                        foreach (String file in Directory.EnumerateFiles(plugInDirectory, "*.dll"))
                        {
                            try
                            { 
                                Assembly assembly = Assembly.LoadFile(file);
                                if (assembly != null)
                                {
                                    foreach (Type type in assembly.GetTypes())
                                    {
                                        object[] attributes = type.GetCustomAttributes(typeof(PluginInfo), false);
                                        // Only types carrying exactly one PluginInfo attribute
                                        // declared on the type itself are taken; inherited
                                        // attributes are ignored.
                                        if (attributes.Length == 1)
                                        {
                                            // Looks for a parameterless constructor, public or
                                            // not; types without one are skipped, as are instances
                                            // that do not implement IPluginInfo.
                                            ConstructorInfo constructor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new Type[] { }, null);
                                            if (constructor != null)
                                            {
                                                IPluginInfo plugInInfo = constructor.Invoke(new Type[] { }) as IPluginInfo;
                                                if (plugInInfo != null)
                                                {
                                                    plugInInfos.Add(plugInInfo);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch(Exception)
                            {

                            }
                        }
                    }
                    m_PluginInfos = plugInInfos.ToArray();
                }
                return m_PluginInfos;
            }
        }
        public Boolean Lookup(Guid id, out IPlugin plugin)
        { 
            plugin = null;
            IPluginInfo plugInInfo = null;
            // The description must be known first; its type's assembly is the only place searched
            // for the matching plugin type.
            if(Lookup(id,out plugInInfo))
            {
                Assembly assembly = plugInInfo.GetType().Assembly;
                if(assembly!=null)
                {
                    foreach(Type type in assembly.GetTypes())
                    {
                        object[] attributes = type.GetCustomAttributes(typeof(Plugin), false);
                        // If several types carry the same id, the first one in GetTypes order that
                        // builds into an IPlugin wins.
                        if(attributes.Length==1)
                        {
                            Plugin plugInAttribute = (Plugin)attributes[0];
                            if (plugInAttribute.Id.Equals(id))
                            {
                                ConstructorInfo constructor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new Type[] { }, null);
                                if (constructor != null)
                                {
                                    plugin = constructor.Invoke(new Type[] { }) as IPlugin;
                                    if (plugin != null)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        public Boolean Lookup(Guid id, out IPluginInfo pluginInfo)
        {
            pluginInfo = null;
            // Linear scan in discovery order; with duplicate ids the first description found is
            // returned.
            foreach(IPluginInfo info in PluginInfos)
            {
                if(info.Id.Equals(id))
                {
                    pluginInfo = info;
                    return true;
                }
            }
            return false;
        }
    }
}
