namespace Builder.AddIn
{
    using Builder.AddIn.MacroMessage;
    using Microsoft.Office.Tools.Excel;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// The Excel add-in: the host creates it with its Application, then starts it. It holds the
    /// macro messages (what the products and macros call) and the controller (what the ribbon calls).
    /// </summary>
    [StartupObject(0)]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Excel.Application Application;
        private MacroMessages _macroMessages;
        private Controleur _controleur;

        /// <summary>Raised after a workbook is opened, with whether the opening went well.</summary>
        internal event System.Action<Excel.Workbook, bool> WorkbookOpened;

        public ThisAddIn(ApplicationFactory factory, Excel.Application application)
            : base(factory)
        {
            AddInHost.SetApplicationFactory(factory);
            AddInHost.SetThisAddIn(this);
            this.Application = application;
            this.Startup += this.ThisAddIn_Startup;
            this.Shutdown += this.ThisAddIn_Shutdown;
        }

        internal MacroMessages GetMacroMessages()
        {
            return _macroMessages ?? (_macroMessages = new MacroMessages());
        }

        internal Controleur GetControleur()
        {
            return _controleur;
        }

        /// <summary>Builds the ribbon and shows it, then follows the workbooks that Excel opens.</summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            _controleur = new Controleur(this.GetMacroMessages());
            new Ribbon().OnLoad();
            this.Application.WorkbookOpen += wkb => this.WorkbookOpened?.Invoke(wkb, true);
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            AddInHost.GetRibbon().GetAddInRibbon()?.Dispose();
        }

        protected override object RequestComAddInAutomationService()
        {
            return this.GetMacroMessages();
        }

        /// <summary>Refreshes the undo and redo buttons for the given workbook.</summary>
        internal void UpdateIcons(Excel.Workbook wkb)
        {
            if (wkb != null)
            {
                AddInHost.GetRibbon().GetAddInRibbon().RefreshUndoRedoState(wkb);
            }
        }
    }
}
