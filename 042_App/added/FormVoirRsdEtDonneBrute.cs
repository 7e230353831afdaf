using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// The window that shows a REST model's schema definitions (RSD), one per request, editable unless shown only, with
/// the choice of the automatic mode (the schemas built by the source, not stored).
/// </summary>
internal sealed class FormVoirRsdEtDonneBrute : Window, IVueModeleBaseDC
{
    internal FormVoirRsdEtDonneBrute(List<VoirRequeteVM> requetes, bool isRsdModeAuto, bool isSansAffichage)
    {
        Requetes = requetes;
        IsRsdModeAuto = isRsdModeAuto;
        DataContext = this;
        Title = Traduction.rs_RecuperationEnCours;
        Width = 800;
        Height = 600;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var onglets = new TabControl();
        foreach (VoirRequeteVM requete in requetes)
        {
            var texte = new TextBox { AcceptsReturn = true, AcceptsTab = true, IsReadOnly = isSansAffichage, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
            texte.SetBinding(TextBox.TextProperty, new Binding(nameof(VoirRequeteVM.Requete)) { Source = requete, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            onglets.Items.Add(new TabItem { Header = requete.Titre, Content = texte });
        }

        var modeAuto = new CheckBox { Content = "Auto", Margin = new Thickness(4), IsEnabled = !isSansAffichage };
        modeAuto.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(nameof(IsRsdModeAuto)) { Source = this, Mode = BindingMode.TwoWay });
        var ok = new Button { Content = Traduction.rs_OK, IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
        ok.Click += (_, _) => WindowManager.CloseWindow(this, true);
        var annuler = new Button { Content = Traduction.rs_Annuler, IsCancel = true, MinWidth = 80, Margin = new Thickness(4) };
        annuler.Click += (_, _) => WindowManager.CloseWindow(this, false);

        var bas = new DockPanel();
        DockPanel.SetDock(modeAuto, Dock.Left);
        bas.Children.Add(modeAuto);
        var boutons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        boutons.Children.Add(ok);
        boutons.Children.Add(annuler);
        bas.Children.Add(boutons);

        var contenu = new DockPanel { Margin = new Thickness(8) };
        DockPanel.SetDock(bas, Dock.Bottom);
        contenu.Children.Add(bas);
        contenu.Children.Add(onglets);
        Content = contenu;
    }

    /// <summary>The requests' schemas, as edited.</summary>
    internal List<VoirRequeteVM> Requetes { get; }

    /// <summary>The schemas are built by the source and not stored.</summary>
    public bool IsRsdModeAuto { get; set; }

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnFermer()
    {
    }
}

/// <summary>
/// A REST model's schema definitions (RSD), each with the model's pagination, as the CData connection reads them.
/// </summary>
internal static class ModeleRsd
{
    extension(Modele modele)
    {
        public MyException.FW.Classe.RetourAvecErreur<List<VoirRequeteVM>> ExtraireRSD(ConfigurationServeur configuration, bool IsLectureJetonSeulement)
        {
            if (modele is not ModeleRest rest)
                return new MyException.FW.Classe.RetourAvecErreur<List<VoirRequeteVM>>(new List<VoirRequeteVM>());
            var rsds = MyKernel.BI.Helper.RsdEditionHelper.ToDicoRsdWithPagination(rest.ListRsd, rest.TypePagination, rest.Pageoffsetparam, rest.Pagenumberparam, rest.Pagesizeparam, rest.Pagesize, rest.Pageurlpath);
            return new MyException.FW.Classe.RetourAvecErreur<List<VoirRequeteVM>>(rsds.Select(rsd => new VoirRequeteVM(rsd.Key, rsd.Value)).ToList());
        }
    }
}
