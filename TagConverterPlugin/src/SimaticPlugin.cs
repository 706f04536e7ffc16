/*
 * Declares a plugin and a nested info class tagged with the same identifier. Through IsSupported,
 * the info class reports whether STEP 7 is installed at version 5.4 or later. It opens the STEP 7
 * key under the local machine hive read-only and checks its Version value. Any other outcome,
 * including a missing key or an unparsable value, shows an informational message and returns
 * false.
 */
using System;
using System.Windows.Forms;
using TagConverterDll;
using Microsoft.Win32;

namespace TagConverterPlugin
{
    [Plugin("F9168C5E-CEB2-4faa-B6BF-329BF39FA1E5")]
    internal sealed class SimaticPlugin : PluginBase
    {
        #region Constructor
        public SimaticPlugin()
        {
        }
        #endregion

        #region PluginInfo
        [PluginInfo("F9168C5E-CEB2-4faa-B6BF-329BF39FA1E5")]
        internal sealed class SimaticPluginInfo : PluginInfoBase
        {
            /// <summary>
            /// Reading this property opens a modal message box whenever it returns false.
            /// </summary>
            public override bool IsSupported
            {
                get
                {
                    RegistryKey rootKey = Registry.LocalMachine;
                    if (rootKey != null)
                    {
                        RegistryKey step7Key = rootKey.OpenSubKey(@"SOFTWARE\Siemens\AUTSW\STEP7", false);
                        if (step7Key != null)
                        {
                            string installedVersion = step7Key.GetValue("Version") as string;
                            step7Key.Close();
                            Version version;
                            // For example, "5.4" or "5.5" passes, while "5.3", an empty value or
                            // non-text data, which the as-cast turns into null, falls through to
                            // the message.
                            if (!String.IsNullOrEmpty(installedVersion) 
                                && Version.TryParse(installedVersion, out version)
                                && version >= new Version(5, 4))
                            {
                                return true;
                            }
                        }
                    }
                    //Info ausgeben.
                    MessageBox.Show("STEP 7 V5.x  is not installed on the system.\r\n3rd party PLCs can be converted only.\r\nInstall STEP 7 V 5.x to activate STEP 7 conversion.", 
                        "STEP 7 V5.x not installed", 
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    return false;
                }
            }
        }
        #endregion
    }
}
