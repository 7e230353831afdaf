// Stand-in for the PowerPoint interop enums (Microsoft.Office.Interop.PowerPoint): the members that the add-ins and Office wrappers name.
namespace Microsoft.Office.Interop.PowerPoint
{

}
