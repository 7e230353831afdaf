// The engine's sub-namespaces that the drivers import. The drivers name no type of them (their
// files only import them), so they are declared without types.
namespace EvdeFen.Core
{
}

namespace EvdeFen.Data
{
}

namespace EvdeFen.Drivers.Core
{
}

namespace EvdeFen.Sql.Cache
{
}

namespace EvdeFen.Sql.Common
{
}

namespace EvdeFen.Sql.Connection
{
}

namespace EvdeFen.Sql.Core.Collection
{
}

namespace EvdeFen.Sql.Core.IO
{
}

namespace EvdeFen.Sql.Core.Type
{
}

namespace EvdeFen.Sql.Design
{
}

namespace EvdeFen.Sql.Exceptions
{
}

namespace EvdeFen.Sql.Expressions
{
}

namespace EvdeFen.Sql.IL
{
}

namespace EvdeFen.Sql.Keys
{
}

namespace EvdeFen.Sql.Lite
{
}

namespace EvdeFen.Sql.MIROREL
{
}

namespace EvdeFen.Sql.Mapping
{
}

namespace EvdeFen.Sql.Metadata
{
}

namespace EvdeFen.Sql.Parser
{
}

namespace EvdeFen.Sql.SIS
{
}

namespace EvdeFen.Sql.SIS.Func.str.One
{
}

namespace EvdeFen.Sql.SIS.NamedArg
{
}

namespace EvdeFen.Sql.SIS.Oper
{
}

namespace EvdeFen.Sql.SIS.Oper.mhNz
{
}

namespace EvdeFen.Sql.SIS.Value
{
}

namespace EvdeFen.Sql.Serialization
{
}

namespace EvdeFen.Support
{
}
