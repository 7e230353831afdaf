using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Fenetres;

namespace App.Views
{
    /// <summary>
    /// The scheduling screen's dialogs in their plainest form: each shows its view model, which holds the
    /// commands and closes the window through the window manager.
    /// </summary>
    internal abstract class ProgrammationDialogWindow : MyWindow
    {
        protected ProgrammationDialogWindow(object vm)
        {
            DataContext = vm;
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new ContentControl { Content = vm };
        }
    }

    /// <summary>The choice of the ETLs and diffusions that a programmation runs.</summary>
    internal sealed class AjouterElementWindow : ProgrammationDialogWindow
    {
        internal AjouterElementWindow(ProgrammesArbreVM vm) : base(vm) { }
    }

    /// <summary>The edit of a programmation's element (command line, arguments, description).</summary>
    internal sealed class EditerElementWindow : ProgrammationDialogWindow
    {
        internal EditerElementWindow(EditerNommableVM vm) : base(vm) { }
    }

    /// <summary>The edit of the project's SMTP server.</summary>
    internal sealed class ServeurSMTPWindow : ProgrammationDialogWindow
    {
        internal ServeurSMTPWindow(SmtpServerEditor vm) : base(vm) { }
    }
}
