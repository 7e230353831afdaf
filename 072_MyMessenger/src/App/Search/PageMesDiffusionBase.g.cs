#pragma warning disable CS0108
#pragma warning disable CS0162
#pragma warning disable CS0219
#pragma warning disable CS0414
#pragma warning disable CS8981

namespace App.Search
{
    #line hidden

    /// <summary>
    /// PageMesDiffusionBase
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed partial class DiffusionTreeView : 
        global::System.Windows.Controls.UserControl, 
        global::System.Windows.Markup.IComponentConnector
    {
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]


        #line 357 "PageMesDiffusionBase.xaml"
        internal App.Search.DiffusionTreeView RootView;

        #line default
        #line hidden


        #line 365 "PageMesDiffusionBase.xaml"
        internal GalroVik.RUI.Composant.MultipleSelectionTreeView SecondaryTree;

        #line default
        #line hidden


        #line 380 "PageMesDiffusionBase.xaml"
        internal GalroVik.RUI.Composant.MultipleSelectionTreeView DiffusionTree;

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
            System.Uri resourceLocater = new System.Uri("/MyMessenger.RUI;component/build-temp/vue/pages/diffusions/pagemesdiffusionbase.xaml" +
                    "", System.UriKind.Relative);
            
            #line 1 "PageMesDiffusionBase.xaml"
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
            this.RootView = (App.Search.DiffusionTreeView)(target);
            return;
            case 2:
            this.SecondaryTree = (GalroVik.RUI.Composant.MultipleSelectionTreeView)(target);
            return;
            case 3:
            this.DiffusionTree = (GalroVik.RUI.Composant.MultipleSelectionTreeView)(target);
            return;
            }
            this._contentLoaded = true;
        }
    }
}
