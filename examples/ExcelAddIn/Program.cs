// The host's part for the Excel add-in: it creates ThisAddIn on the stand-in's Application,
// starts it and clicks the ribbon's "create or edit a report" button, which starts the Builder
// found beside the add-in (or says that it is not installed).
using Builder.AddIn;

var addIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(), new Microsoft.Office.Interop.Excel.Application());
addIn.OnStartup();
var ribbon = AddInHost.GetRibbon().GetAddInRibbon();
Console.WriteLine("tab: " + ribbon.reportTab.Label);
ribbon.editReportingButton.PerformClick();
addIn.OnShutdown();
