namespace Builder.PowerPoint.AddIn
{
    using Builder.PowerPoint.AddIn.MacroMessage;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;

    /// <summary>
    /// The PowerPoint add-in: the host creates it with its Application, then starts it. It holds
    /// the macro messages that the ribbon calls.
    /// </summary>
    [StartupObject(0)]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal PowerPoint.Application Application;
        private MacroMessages _macroMessages;

        public ThisAddIn(Microsoft.Office.Tools.Factory factory, PowerPoint.Application application)
            : base(factory)
        {
            AddInGlobals.SetFactory(factory);
            AddInGlobals.SetAddIn(this);
            this.Application = application;
            this.Startup += this.ThisAddIn_Startup;
        }

        internal MacroMessages GetMacroMessages()
        {
            return _macroMessages ?? (_macroMessages = new MacroMessages());
        }

        /// <summary>Builds the ribbon and shows it.</summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            this.GetMacroMessages();
            new Ribbon().OnLoad();
        }

        protected override object RequestComAddInAutomationService()
        {
            return this.GetMacroMessages();
        }
    }
}
