// The host's part for the Word add-in: it creates ThisAddIn on the stand-in's Application, starts
// it and clicks the ribbon's "refresh the document" button, which starts the Builder found beside
// the add-in with its refresh verb (or says that it is not installed).
using Builder.Word.AddIn;

var addIn = new ThisAddIn(new Microsoft.Office.Tools.Factory(), new Microsoft.Office.Interop.Word.Application());
addIn.OnStartup();
var ribbon = AddInHost.GetRibbonInstance().GetRibbon();
Console.WriteLine("ribbon: " + ribbon.RibbonType);
ribbon.dh.PerformClick();
addIn.OnShutdown();
