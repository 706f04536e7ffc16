/*
 * Plug-in shell with an empty constructor and an empty nested info class. Both attributes carry
 * the same id, so everything else comes from PluginBase and PluginInfoBase.
 */
using TagConverterDll;

namespace AllenBradleyConverterPlugin
{
    [Plugin("5AB1568A-E43D-4848-B112-E0306EB5A1D0")]
    internal sealed class AllenBradleyPlugin : PluginBase
    {
        #region Constructor
        public AllenBradleyPlugin()
        {
        }
        #endregion

        #region PluginInfo
        [PluginInfo("5AB1568A-E43D-4848-B112-E0306EB5A1D0")]
        internal sealed class AllenBradleyPluginInfo : PluginInfoBase
        {
        }
        #endregion
    }
}
