#pragma warning disable CS0108
#pragma warning disable CS0162
#pragma warning disable CS0219
#pragma warning disable CS0414
#pragma warning disable CS8981

namespace App.Search
{
    #line hidden

    /// <summary>
    /// WindowSelectionAutreChemin
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed partial class FiligraneWindow : 
        global::GalroVik.RUI.Vue.Fenetres.MyWindow, 
        global::System.Windows.Markup.IComponentConnector
    {
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]


        #line 22 "WindowSelectionAutreChemin.xaml"
        internal GalroVik.RUI.Composant.TextBoxFiligrane FiligraneTextBox;

        #line default
        #line hidden

        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/MyMessenger.RUI;component/build-temp/vue/windows/communs/selectionautrechemin/window" +
                    "selectionautrechemin.xaml", System.UriKind.Relative);
            
            #line 1 "WindowSelectionAutreChemin.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
            case 1:
            this.FiligraneTextBox = (GalroVik.RUI.Composant.TextBoxFiligrane)(target);
            return;
            }
            this._contentLoaded = true;
        }
    }
}
