#pragma warning disable CS0108
#pragma warning disable CS0162
#pragma warning disable CS0219
#pragma warning disable CS0414
#pragma warning disable CS8981

namespace App.Search
{
    #line hidden

    /// <summary>
    /// ConfigurationFichierDiffusedWindows
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed partial class ConfigurationFichierDiffusedWindow : 
        global::GalroVik.RUI.Vue.Fenetres.MyWindow, 
        global::System.Windows.Markup.IComponentConnector
    {
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields")]


        #line 19 "ConfigurationFichierDiffusedWindows.xaml"
        internal App.Search.ConfigurationFichierDiffusedWindow RootWindow;

        #line default
        #line hidden


        #line 123 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.Button FirstButton;

        #line default
        #line hidden


        #line 168 "ConfigurationFichierDiffusedWindows.xaml"
        internal GalroVik.RUI.Composant.TextBoxExplorateur FirstExplorerBox;

        #line default
        #line hidden


        #line 295 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.CheckBox FirstCheckBox;

        #line default
        #line hidden


        #line 364 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.ListBox ItemsListBox;

        #line default
        #line hidden


        #line 401 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.Button SecondButton;

        #line default
        #line hidden


        #line 446 "ConfigurationFichierDiffusedWindows.xaml"
        internal GalroVik.RUI.Composant.TextBoxExplorateur SecondExplorerBox;

        #line default
        #line hidden


        #line 584 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.Button ThirdButton;

        #line default
        #line hidden


        #line 615 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.TextBox TextField;

        #line default
        #line hidden


        #line 628 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.ComboBox FirstComboBox;

        #line default
        #line hidden


        #line 800 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.CheckBox SecondCheckBox;

        #line default
        #line hidden


        #line 813 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.CheckBox ThirdCheckBox;

        #line default
        #line hidden


        #line 840 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.ComboBox SecondComboBox;

        #line default
        #line hidden


        #line 859 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.Button FourthButton;

        #line default
        #line hidden


        #line 904 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.TextBox SecondTextField;

        #line default
        #line hidden


        #line 918 "ConfigurationFichierDiffusedWindows.xaml"
        internal System.Windows.Controls.Button FifthButton;

        #line default
        #line hidden


        #line 963 "ConfigurationFichierDiffusedWindows.xaml"
        internal GalroVik.RUI.Composant.TextBoxExplorateur ThirdExplorerBox;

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
            System.Uri resourceLocater = new System.Uri("/MyMessenger.RUI;component/build-temp/vue/windows/fichierdiffused/configurationfichierd" +
                    "iffusedwindows.xaml", System.UriKind.Relative);
            
            #line 1 "ConfigurationFichierDiffusedWindows.xaml"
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
            this.RootWindow = (App.Search.ConfigurationFichierDiffusedWindow)(target);
            break;
            case 2:
            this.FirstButton = (System.Windows.Controls.Button)(target);
            break;
            case 3:
            this.FirstExplorerBox = (GalroVik.RUI.Composant.TextBoxExplorateur)(target);
            break;
            case 4:
            this.FirstCheckBox = (System.Windows.Controls.CheckBox)(target);
            break;
            case 5:
            this.ItemsListBox = (System.Windows.Controls.ListBox)(target);
            break;
            case 6:
            this.SecondButton = (System.Windows.Controls.Button)(target);
            break;
            case 7:
            this.SecondExplorerBox = (GalroVik.RUI.Composant.TextBoxExplorateur)(target);
            break;
            case 8:
            this.ThirdButton = (System.Windows.Controls.Button)(target);
            break;
            case 9:
            this.TextField = (System.Windows.Controls.TextBox)(target);
            break;
            case 10:
            this.FirstComboBox = (System.Windows.Controls.ComboBox)(target);
            break;
            case 11:
            this.SecondCheckBox = (System.Windows.Controls.CheckBox)(target);
            break;
            case 12:
            this.ThirdCheckBox = (System.Windows.Controls.CheckBox)(target);
            break;
            case 13:
            this.SecondComboBox = (System.Windows.Controls.ComboBox)(target);
            break;
            case 14:
            this.FourthButton = (System.Windows.Controls.Button)(target);
            break;
            case 15:
            this.SecondTextField = (System.Windows.Controls.TextBox)(target);
            break;
            case 16:
            this.FifthButton = (System.Windows.Controls.Button)(target);
            break;
            case 17:
            this.ThirdExplorerBox = (GalroVik.RUI.Composant.TextBoxExplorateur)(target);
            break;
            default:
            this._contentLoaded = true;
            break;
            }
        }
    }
}
