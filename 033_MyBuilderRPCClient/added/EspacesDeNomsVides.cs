// Namespaces that the table-creation client (ServiceCreationTableauGRPC.cs) imports but that no part of the
// snapshot fills, and from which that file uses no type: declared empty so that its using directives resolve.
namespace MyIdentity.RPC.Client.Helper { }
namespace MyIdentity.RPC.Client.Service { }
namespace MyKernel.BI.Kernel { }
namespace MyKernel.RPC.Client.Service { }
namespace TelbeZa.RPC.Converters { }
namespace TelbeZa.Service { }
