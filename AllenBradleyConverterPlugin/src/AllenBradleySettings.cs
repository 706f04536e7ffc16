namespace AllenBradleyConverterPlugin
{
    /// <summary>
    /// The settings of the Allen-Bradley converter in the .cov file:
    /// &lt;Settings&gt;&lt;Connection Value="..."/&gt;&lt;Configuration&gt;node tree&lt;/Configuration&gt;&lt;/Settings&gt;.
    /// The document and its node wrapper are those of the linked SimaticSettings, so the linked
    /// NodeManager loads and saves the check states of both plug-ins alike.
    /// </summary>
    public class AllenBradleySettings : TagConverterPlugin.SimaticSettings
    {
        public AllenBradleySettings()
            : base()
        {
        }
    }
}
