// Stand-in for PowerPoint (Microsoft.Office.Interop.PowerPoint): an in-memory application, its
// presentations, slides and tagged shapes, keeping what is written to them.
namespace Microsoft.Office.Interop.PowerPoint
{
    public class Application
    {
    }
}
