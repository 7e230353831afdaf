// Stand-in for Word (Microsoft.Office.Interop.Word): an in-memory application, its documents and
// their inline shapes, keeping what is written to them.
namespace Microsoft.Office.Interop.Word
{
    public class Application
    {
    }
}
