// Stands in for namespaces the project's files import but take nothing from, and for SteamVR's copy of
// Json.NET: `Valve.Newtonsoft.Json(.Linq)` resolve here, and the build file's global usings hand them on
// to the Newtonsoft.Json package. Compiled into the project's own assembly.
namespace Valve.Newtonsoft.Json { }
namespace Valve.Newtonsoft.Json.Linq { }
namespace ValnoLor { }
namespace RENROTRO.Interfaces { }
namespace RadioButtonGroup { }
namespace Assets.Scripts { }
