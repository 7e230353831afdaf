namespace Builder.Word.AddIn
{
    using Builder.Word.AddIn.MacroMessage;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    using Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// The Word add-in: the host creates it with its Application, then starts it. It holds
    /// the macro messages that the ribbon calls.
    /// </summary>
    [StartupObject(0)]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Word.Application Application;
        private MacroMessages _macroMessages;

        public ThisAddIn(Microsoft.Office.Tools.Factory factory, Word.Application application)
            : base(factory)
        {
            AddInHost.SetFactory(factory);
            AddInHost.SetThisAddIn(this);
            this.Application = application;
            this.Startup += this.ThisAddIn_Startup;
        }

        internal MacroMessages ea()
        {
            return _macroMessages ?? (_macroMessages = new MacroMessages());
        }

        /// <summary>Builds the ribbon and shows it.</summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            this.ea();
            new Ribbon().OnLoad();
        }

        protected override object RequestComAddInAutomationService()
        {
            return this.ea();
        }
    }
}
