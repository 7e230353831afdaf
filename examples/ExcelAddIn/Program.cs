// The host's part for the Excel add-in: it creates ThisAddIn on the stand-in's Application,
// starts it and clicks ribbon buttons: the column-chart button changes the active chart's type;
// "create or edit a report" starts the Builder found beside the add-in (or says that it is not
// installed).
using Builder.AddIn;
using Excel = Microsoft.Office.Interop.Excel;

var application = new Excel.Application { ActiveChart = new Excel.Chart { ChartType = Excel.XlChartType.xlPie } };
var addIn = new ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(), application);
addIn.OnStartup();
var ribbon = AddInHost.GetRibbon().GetAddInRibbon();
Console.WriteLine("tab: " + ribbon.reportTab.Label);
ribbon.columnChartButton.PerformClick();
Console.WriteLine("active chart: " + application.ActiveChart.ChartType);
ribbon.editReportingButton.PerformClick();
addIn.OnShutdown();
