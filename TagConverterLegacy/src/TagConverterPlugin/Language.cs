/*
 * Marker attribute carrying no data, allowed only on classes.
 */
using System;

namespace TagConverterPlugin
{
	[AttributeUsage(AttributeTargets.Class)]
	internal class Language : Attribute
	{
		public Language()
		{
		}
	}
}
