// Namespaces that the driver's files import and that hold none of the types they use: declared here so that the
// imports resolve (EvdeFen.Sql declares them too, but a namespace without types does not cross an assembly).
namespace EvdeFen.Sql.Exceptions
{
}

namespace EvdeFen.Drivers.Core
{
}

namespace System.Data.CData.Shared
{
}
