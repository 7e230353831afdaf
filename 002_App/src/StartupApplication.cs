using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MyBuilder.RUI;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyTableur.FW.FW.MyEnum;
using MyExcel.FW.FW.Classe;
using IxteTroExpressDS.FW.FW.Classe;
using GalroVik.FW.Win;
using MyKernel.RUI.Commun;
using System.IO.Enumeration;
using System.Security.Cryptography;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Threading;
using System.Windows.Shell;

namespace App
{
    internal sealed class StartupApplication : Application
    {
        private static AppHelper appHelper;
        private bool contentLoaded;

        public StartupApplication()
        {

        }

        [STAThread]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        private void ApplicationStartup(object sender, System.Windows.StartupEventArgs e)
        {
            InstanceApplication.RedirigerVersInstanceSiExiste(EnumProduit.Builder.ToString(), e.Args);
            TableurRUI.TableurPourExecution = EnumTableur.NoSet;
            TableurXL.Initialiser(true);
            TableurDEDS.Initialiser(false, TableurRUI.TableurPourExecution);

            appHelper = new AppHelper();
            appHelper.LancerApplication(this, EnumProduit.Builder, e);
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        public void InitializeComponent()
        {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            this.Startup += new System.Windows.StartupEventHandler(ApplicationStartup);
            System.Uri resourceLocater = new System.Uri("/Builder;component/lil11ii1l1l11.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "9.0.0.0")]
        public static void Main()
        {
            StartupApplication app = new StartupApplication();
            app.InitializeComponent();
            app.Run();
        }

    }
}
