namespace App.Views {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    
    
    internal sealed class SelectionDeselectControl : global::System.Windows.Controls.UserControl, global::System.Windows.Markup.IComponentConnector {
        
        private bool _contentLoaded;
        
        public SelectionDeselectControl() {
            this.InitializeComponent();
        }
        private void Panel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs args) {
            if ((GalroVik.RUI.Vue.Helpers.ControlHelper.FindAncestor<System.Windows.Controls.ListViewItem>(args.OriginalSource as System.Windows.DependencyObject) == null)) {
                ((MyData.RUI.VueModele.ConstructionModeleVM)(this.DataContext)).SelecteurChamps.Deselectionner(true);
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (this._contentLoaded) {
                return;
            }
            this._contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/RUI;component/vue/typeviewmodel/cyritiavm/viewbloc.xaml", System.UriKind.Relative);
            #line 1 "..\..\..\..\RUI\Vue\CompositeViewModel\CyritiaVM\Composant\ViewBloc.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            if (connectionId == 1) {
                
                #line 5 "..\..\..\..\RUI\Vue\CompositeViewModel\CyritiaVM\Composant\ViewBloc.xaml"
                ((System.Windows.UIElement)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Panel_MouseDown);
                
                #line default
                #line hidden
            }
            else {
                this._contentLoaded = true;
            }
        }
    }
}
