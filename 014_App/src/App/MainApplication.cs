using GalroVik.RUI.Helper;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Windows.Shell;


namespace App {
    /// <summary>
    /// MainApplication
    /// </summary>
    internal sealed partial class MainApplication : System.Windows.Application {
        
        private bool _contentLoaded;
        
        private void ApplicationStartup(object sender, System.Windows.StartupEventArgs e) {
            if (SingleInstance.IsCreatedNew) {
                SingleInstance.ReceivingCommandLineArgsFromOtherInstanceEvent += _ReceivingCommandLineArgsFromOtherInstance;
                SingleInstance.StartListening();
                this.InitializeComponent();
            } else {
                SingleInstance.ReceivingCommandLineArgsFromOtherInstance(e.Args.ToList());
                System.Environment.Exit(0);
            }
            DiffusionCenterLauncher.Demarrer(this, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Messenger, e);
        }
        
        private void ApplicationActivated(object sender, System.EventArgs e) {
            foreach (System.Windows.Window window in System.Windows.Application.Current.Windows.OfType<System.Windows.Window>()) {
                if (!object.Equals(window, System.Windows.Application.Current.MainWindow)) {
                    FocusHelper.MyFocus(window);
                }
            }
        }
        
        private static void _ReceivingCommandLineArgsFromOtherInstance(object? sender, GalroVik.FW.Events.EventArgs<System.Collections.Generic.List<string>> e) {
            var names = e.Propriete.Where(name => _IsArgumentValide(name)).ToArray();
            MyAppDispatcherHelper.Invoquer(new System.Action(() => _TraiterArguments(names)), System.Windows.Threading.DispatcherPriority.Send);
        }
        
        /// <summary>
        /// Initialize
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            
            this.Startup += new System.Windows.StartupEventHandler(this.ApplicationStartup);
            
            this.Activated += new System.EventHandler(this.ApplicationActivated);
            
            System.Uri resourceLocater = new System.Uri("/Messenger;V6.2;component/a.ll11i1iilill.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "9.0.0.0")]
        public static void Main() {
            App.MainApplication app = new App.MainApplication();
            app.InitializeComponent();
            app.Run();
        }
    }
}
