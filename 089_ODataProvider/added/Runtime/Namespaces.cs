// The engine's sub-namespaces that the driver's files import without naming a type of them. An
// empty namespace of a referenced assembly is not visible here, so they are declared again.
namespace EvdeFen.Sql.SIS.Func.str.One
{
}

namespace EvdeFen.Sql.SIS.Oper.mhNz
{
}

namespace EvdeFen.Sql.SIS.Value
{
}

namespace EvdeFen.Sql.SIS.NamedArg
{
}

namespace EvdeFen.Data
{
}
