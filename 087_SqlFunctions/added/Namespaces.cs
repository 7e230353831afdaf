// Namespaces that files of the Connect driver import and that hold no type the driver uses; they are declared
// here so that the imports resolve (an empty namespace of EvdeFen.Sql does not reach another assembly).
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
