// The engine's sub-namespaces that the Connect driver's files import. They name no type of them
// here, so they are declared without types (an empty namespace of another assembly is not seen).
namespace EvdeFen.Core
{
}

namespace EvdeFen.Support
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

namespace EvdeFen.Sql.Core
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

namespace EvdeFen.Sql.Mapping
{
}

namespace EvdeFen.Sql.Metadata
{
}

namespace EvdeFen.Sql.Parser
{
}

namespace EvdeFen.Sql.Serialization
{
}
