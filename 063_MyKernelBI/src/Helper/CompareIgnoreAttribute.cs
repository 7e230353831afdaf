/*
 * A marker attribute for properties only, with no data or behaviour.
 */
namespace MyKernel.BI.Helper;

[AttributeUsage(AttributeTargets.Property)]
public sealed class CompareIgnoreAttribute : Attribute
{

}
