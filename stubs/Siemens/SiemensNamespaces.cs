// Stands in for the Siemens engineering/automation assemblies whose namespaces the SIMATIC plug-in
// (TagConverterPlugin) imports: SimaticConverter.cs and SimaticSymbol.cs name them in using directives only, no type
// or member of them is used, so empty namespace declarations are all that is needed.
namespace Siemens.Engineering { }
namespace Siemens.Engineering.CrossReferencing { }
namespace Siemens.Engineering.SW.Tags { }
namespace Siemens.Engineering.HW.Features.SymbolHandling { }
namespace Siemens.Automation.TargetInterface { }
namespace Siemens.Automation.Simatic.Classic.Utils { }
