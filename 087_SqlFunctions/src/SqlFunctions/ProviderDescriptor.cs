/*
 * Declares no fields or methods, so it carries no state or behavior.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
internal class ProviderDescriptor
{
}
}
