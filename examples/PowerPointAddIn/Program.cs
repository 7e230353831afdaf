// The host's part for the PowerPoint add-in: it creates ThisAddIn on the stand-in's Application,
// starts it and clicks the ribbon's "refresh the slide" button, which starts the Builder found
// beside the add-in with the verb "UpdateSlide" (or says that it is not installed).
using Builder.PowerPoint.AddIn;

var addIn = new ThisAddIn(new Microsoft.Office.Tools.Factory(), new Microsoft.Office.Interop.PowerPoint.Application());
addIn.OnStartup();
var ribbon = AddInGlobals.GetRibbon().GetPowerPointRibbon();
Console.WriteLine("ribbon: " + ribbon.RibbonType);
ribbon.updateSlideButton.PerformClick();
addIn.OnShutdown();
