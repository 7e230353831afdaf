using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Vue;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyData.RUI.VueModele;

/// <summary>
/// The local source wizard's window: the file's configuration, shown through its view model's template, with OK and
/// Cancel.
/// </summary>
internal sealed class AssistantSourceLocaleWindow : Window
{
    internal AssistantSourceLocaleWindow(AssistantSourceLocaleDC dataContext)
    {
        DataContext = dataContext;
        Title = Traduction.rs_ChoixFichier;
        SizeToContent = SizeToContent.WidthAndHeight;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var ok = new Button { Content = Traduction.rs_OK, IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
        ok.Click += (_, _) => WindowManager.CloseWindow(dataContext, true);
        var annuler = new Button { Content = Traduction.rs_Annuler, IsCancel = true, MinWidth = 80, Margin = new Thickness(4) };
        annuler.Click += (_, _) => WindowManager.CloseWindow(dataContext, false);

        var boutons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        boutons.Children.Add(ok);
        boutons.Children.Add(annuler);

        var contenu = new DockPanel { Margin = new Thickness(8) };
        DockPanel.SetDock(boutons, Dock.Bottom);
        contenu.Children.Add(boutons);
        contenu.Children.Add(new ContentPresenter { Content = dataContext.ConfigurationVM });
        Content = contenu;
    }
}
