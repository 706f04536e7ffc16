using System;


namespace TagConverter
{
    /// <summary>
    /// This is a marker attribute which can be attached to classes in the current
    /// assembly.
    /// </summary>
    class Language : System.Attribute
    {
    }
}
