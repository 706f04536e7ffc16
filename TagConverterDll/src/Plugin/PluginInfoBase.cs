/*
 * Finds a plug-in's converter descriptions by reflection and looks one up by GUID. Id reads the
 * PluginInfo attribute of the concrete subclass. ConverterInfos scans that subclass's assembly
 * once, creates each ConverterInfo-marked type through its parameterless constructor and caches
 * the array, which Lookup then searches.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TagConverterDll.Interfaces;

namespace TagConverterDll
{
    /// <summary>
    /// Base of a plug-in's info class. Subclasses carry a PluginInfo attribute; the converter
    /// infos are the types with a ConverterInfo attribute in the same assembly, nested ones included.
    /// </summary>
    public abstract class PluginInfoBase : IPluginInfo
    {
        /// <summary>
        /// Null until ConverterInfos is first read; after that, the same array, possibly empty, is
        /// returned on every read.
        /// </summary>
        private IConverterInfo[] m_ConverterInfos;

        public Guid Id
        {
            get
            {
                // With inherit false, a subclass that has no PluginInfo attribute of its own makes
                // this getter throw.
                object[] attributes = GetType().GetCustomAttributes(typeof(PluginInfo), false);
                if (attributes.Length == 1)
                    return ((PluginInfo)attributes[0]).Id;
                else
                    throw new Exception("Missing PluginInfo Attribute");
            }
        }

        /// <summary>
        /// Built on first read and kept.
        /// </summary>
        public IConverterInfo[] ConverterInfos
        {
            get
            {
                if (m_ConverterInfos == null)
                {
                    List<IConverterInfo> infos = new List<IConverterInfo>();
                    // GetType() is the subclass, so the scan covers the plug-in's assembly rather
                    // than this library.
                    foreach (Type type in GetType().Assembly.GetTypes())
                    {
                        if (type.GetCustomAttributes(typeof(ConverterInfo), false).Length == 1)
                        {
                            // Non-public constructors count too; a type without a parameterless
                            // constructor, or whose instance is not an IConverterInfo, is skipped.
                            ConstructorInfo constructor = type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public, null, new Type[] { }, null);
                            IConverterInfo info = constructor == null ? null : constructor.Invoke(new object[] { }) as IConverterInfo;
                            if (info != null)
                                infos.Add(info);
                        }
                    }
                    m_ConverterInfos = infos.ToArray();
                }
                return m_ConverterInfos;
            }
        }

        public bool Lookup(Guid id, out IConverterInfo ConverterInfo)
        {
            ConverterInfo = null;
            foreach (IConverterInfo info in ConverterInfos)
            {
                // If two infos share a GUID, the first in assembly type order is returned.
                if (info.Id.Equals(id))
                {
                    ConverterInfo = info;
                    return true;
                }
            }
            return false;
        }

        public virtual bool IsSupported
        {
            get { return true; }
        }
    }
}
