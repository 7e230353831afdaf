using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyCore.FW.Rue.Helper;
using MyData.BI.ComponentModel.Channel;
using MyData.Data;
using MyData.Data.ET;
using MyData.Data.Model.Properties;
using MyData.RUI.Helper;
using MyData.RUI.Rmi;
using MyData.RUI.Vue.Resources.Style.Controls.Buttons;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Helper;
using MyData.RUI.VueModele.Helper.ItemProjetVM;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Worker;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyData.RUI.Vue.Fenetres;

public sealed partial class FormData
{
    #region Fields

    private readonly DataDC viewModel;

    #endregion

    #region Ctor

    public FormData(DataDC dataDC)
    {
        this.viewModel = dataDC;
        // The view model is stored before InitializeComponent because ApplyInitialBannerState
        // reads it right after.
        InitializeComponent();

        // The busy button and the scrolling banner stay hidden until the key sequence in
        // OnKeyUpShowBanner completes.
        ApplyInitialBannerState();
    }

    #endregion

    #region Properties

    public override string NomUniquePourSizeForm
    {
        get { return "FormData"; }
    }

    #endregion

    #region Methods

    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);

        // ouvrir la form de Diag au cas où !
        if (Diagnostics.IsActif)
        {
            var fenetre = new FormDiagnostics(new DiagnosticsVM());
            fenetre.Show();
        }

        // The update check runs on a worker thread so rendering of the window is not held up by
        // it.
        Task.Run(this.CheckForUpdates);
    }

    protected override void OnActivated(EventArgs args)
    {
        base.OnActivated(args);

        // DataContext is set only on the first activation, so a context assigned earlier by anyone
        // else is kept.
        if (DataContext == null)
        {
            DataContext = this.viewModel;
        }
    }

    protected override void OnClosing(object sender, CancelEventArgs e)
    {
        // True here means closing may go on; when false, the last line sets Cancel and the window
        // stays open.
        bool canceled = this.viewModel.ConfirmerEnregistrementModifications();
        if (canceled)
        {
            // The closing process runs first and receives the same event args; when it cancels,
            // nothing below is released and the window stays open.
            this.viewModel.GetWorkerManager().LancerProcessusFermeture(e, this);
        }
        if (canceled && !e.Cancel)
        {
            base.OnClosing(sender, e);

            // Locks are released only when a project is open; with none selected only the closing
            // process runs.
            if (this.viewModel.SelectedProjetData != null)
            {
                // Déselectionner l'item projetVM sélectionné
                this.viewModel.SelectedProjetData.GetSelecteur().Deselectionner(true);

                // Déverrouillage du projet
                this.viewModel.SelectedProjetData.VerrouillageProjet.SetPublicationModificationEtVerrouillage(false);

                // Déverrouillage des tables de correspondance
                this.viewModel.SelectedProjetData.VerrouillageProjet.SetTablesCorrespondanceVerrouillageForOther(false);

                // Déverrouillage des projets de gestion ETL liés aux modèles
                this.viewModel.SelectedProjetData.VerrouillageProjet.SetGestionETLVerrouillageForOther(false);

                // Every item in the opened tree gets its server lock removed before the window
                // closes.
                var projetsOuverts = ItemProjetHelper2.EnumererArbre(this.viewModel.SelectedProjetData.Liste);
                projetsOuverts.ForEach(i => ((IxbeRix.RUI.VueModele.Interface.IPartageVM)i).DeverrouillerItem());

                ((SourceProjetBase)this.viewModel.SelectedProjetData.GetSource())?.Deconnecter(true);
            }
        }
        e.Cancel |= !canceled;
    }

    private void OnFileDragOver(object sender, DragEventArgs e)
    {
        bool dropEnabled = false;
        // A drop is accepted only when every dragged file has the ETH extension; one other file
        // refuses the whole set.
        if (this.viewModel != null && e.Data.GetDataPresent(DataFormats.FileDrop, true))
        {
            string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop, true);

            if (filenames == null)
            {
                // Returning here leaves the effects untouched, unlike the refusal path below.
                return;
            }

            dropEnabled = filenames.ToList().All(FileManagementHelper.HasExtensionETH);
        }

        if (!dropEnabled)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }

    #endregion

    #region Event

    private void OnBusyButtonClick(object sender, RoutedEventArgs e)
    {
        var button = (Button)sender;
        if (button.ContextMenu != null)
        {
            // The menu is not in the visual tree of the button, so its data context is copied over
            // before opening.
            button.ContextMenu.DataContext = button.DataContext;
        }

        this.contextMenu.IsOpen = true;
    }

    private void ApplyInitialBannerState()
    {
        this.busyButton.Visibility = Visibility.Collapsed;
        this.busyButton.Content = "||";
        this.viewModel.ManagerConfigurationDataVM.BandeauOscillant.EstVisible = false;
    }

    private void OnKeyUpShowBanner(object sender, KeyEventArgs e)
    {
        // The sequence object is fed every released key and reports when the whole sequence has
        // been typed.
        if (_Sequence.IsCompletedBy(e.Key))
        {
            this.busyButton.Visibility = Visibility.Visible;
            this.viewModel.ManagerConfigurationDataVM.BandeauOscillant.EstVisible = true;
        }
    }

    /// <summary>
    /// Any failure while showing the side bars is shown to the user instead of escaping the
    /// handler.
    /// </summary>
    private void OnLoadDataClick(object sender, RoutedEventArgs e)
    {
        try
        {
            this.viewModel.ShowBarresLaterales();
        }
        catch (Exception ex)
        {
            Prompt.ShowException(ex, true, null);
        }
    }

    private async void OnRunAsyncClick(object sender, RoutedEventArgs e)
    {
    }

    private void OnFirstMenuItemClick(object sender, RoutedEventArgs e)
    {
    }

    private void OnOpenDiagnosticsClick(object sender, RoutedEventArgs e)
    {
        var fenetre = new FormDiagnostics(new DiagnosticsVM());
        fenetre.Show();
    }

    private async void OnAsyncMenuClick(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Lists the selected fields of the current model; each guard shows a message and stops when
    /// there is no project, no model selected or no field selected.
    /// </summary>
    private void OnShowSelectedFieldsClick(object sender, RoutedEventArgs e)
    {
        if (this.viewModel.SelectedProjetData == null)
        {
            Prompt.ShowInformation(StringDecoder.GetText(-1034652437));
            return;
        }

        if (this.viewModel.SelectedProjetData.SelectedItemProjet == null || ((IItemProjetVM)this.viewModel.SelectedProjetData.SelectedItemProjet).ItemProjetType != EnumItemProjetType.Modele)
        {
            Prompt.ShowInformation(StringDecoder.GetText(-1034652533));
            return;
        }

        var constructionModele = ((ItemModeleDataVM)this.viewModel.SelectedProjetData.SelectedItemProjet).GetConstructionModele();
        if (!constructionModele.SelecteurChamps.SelectedItems.Any())
        {
            Prompt.ShowInformation(StringDecoder.GetText(-1034652325));
            return;
        }

        var details = new StringBuilder();
        // Group fields show name and identifier only; every other field is cast to
        // ChampDestinationVM to add its SQL name.
        foreach (ChampBaseDestinationBaseVM champ in constructionModele.SelecteurChamps.SelectedItems)
        {
            if (champ is ChampGroupeDestinationVM)
            {
                details.Append($"{StringDecoder.GetText(-1034652300)}{champ.Nom}{StringDecoder.GetText(-1034652315)}{champ.Identifiant}");
            }
            else
            {
                details.Append($"{StringDecoder.GetText(-1034652396)}{champ.Nom}{StringDecoder.GetText(-1034652315)}{champ.Identifiant}{StringDecoder.GetText(-1034652412)}{((ChampDestinationVM)champ).NomSQL}");
            }

            details.AppendLine();
        }

        Prompt.ShowMessage($"{StringDecoder.GetText(-1034652374)}{constructionModele.SelecteurChamps.SelectedItems.Count}{StringDecoder.GetText(-1034652380)}",
            EnumCustomDialogIcons.Information, EnumBoutonsDialog.Ok, Traduction.rs_Detail, details.ToString(), false, false, null, null, null, false);
    }

    private static IEnumerable<Champ> EnumerateChamps(Champ champ)
    {
        yield return champ;
    }

    private static IEnumerable<Champ> GetUsedChamps(Champ champ)
    {
        var memo = new List<Champ>();
        champ.RemplirChampUtilise(memo, ((ChampBase)champ).Owner, false);
        return memo;
    }

#if AUTRE_VERSION_DEFINITION_JOINTURE
    private static IEnumerable<Champ> GetDestinationChamps(Champ champ)
    {
        var table = ((ChampBase)champ).Owner as TableDW;
        // Only fields owned by a TableDW can have destination fields; any other owner yields an
        // empty sequence.
        return table != null ? table.ModeleSource.EnumererChampDest<Champ>().Where(c => c.ChampOut(i => ReferenceEgaliteHelper.ReferenceEgal(i, champ))) : Enumerable.Empty<Champ>();
    }

    /// <summary>
    /// Yields, for each model of the project, the first destination field whose join definition on
    /// model m uses champ or a field owned by it.
    /// </summary>
    private static IEnumerable<Champ> EnumerateChampsInProjet(Champ champ, Modele m, Projet p)
    {
        foreach (var mdl in p.EnumererModele())
        {
            foreach (var champModele in mdl.EnumererChampDest())
            {
                DefinitionJointureBase definitionJointure = null;
                if (champModele.EnumererChampDefaut().Where(c => c.Valeur.Element.Owner.Owner == m && c.Valeur.EstDefinitionJointure(out definitionJointure)).SelectMany(c => definitionJointure.EnumererChampDefinissant(), (c, c1) => c1).Any(c =>
                {
                    var champOut = c.ReferenceChampOut.ChampOut();
                    return champOut == champ || (champOut != null && champOut.Owner == champ);
                }))
                {
                    // A field in m itself is not yielded, but the search in that model still stops
                    // at it.
                    if (champModele.Owner != m)
                    {
                        yield return champModele;
                    }

                    // Only one match per model is kept, so the break leaves the inner loop after
                    // the first hit.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// For each join of m that points at champ, returns the first field of the remote model bound
    /// to that join; First throws when none matches.
    /// </summary>
    private static IEnumerable<Champ> EnumerateChampsInModele(Champ champ, Modele m)
    {
        return m.ListeDefinitionJointure.SelectMany(d => d.EnumererChampDefinissant(), (d, dc) => new
        {
            DefinitionJointure = d, DestinationJointure = dc
        }).Where(a => a.DestinationJointure.ReferenceChampOut.ChampOut() == champ).Select(a => a.DefinitionJointure.ModeleDistant.EnumererChampDest().First(c =>
        {
            FrugalChampDefinitionEltProp item;
            return c.ContexteValeur.PossedeElementProprietePerime(out item) && item.JokerValeur.ElementProp.Value == a.DestinationJointure;
        }));
    }
#endif

    private void OnOpenAppDataClick(object sender, RoutedEventArgs e)
    {
        ProcessHelper.Start(AppDataHelper.GetCheminAppData(false), string.Empty, true, false, false);
    }

    private void OnCountModelsClick(object sender, RoutedEventArgs e)
    {
        // SelectedProjetData is not checked here, so this menu needs an open project.
        var elements = ItemProjetHelper.EnumererArbreModele(((Dossier)this.viewModel.SelectedProjetData.ObjetBinded).Liste);
        Prompt.ShowInformation("elements itérés arbre classique : " + elements.Count());
        // The two counts compare all iterated models with those that SqlHelper reports as valid.
        Prompt.ShowInformation("elements itérés arbre valides : " + elements.Count(SqlHelper.EstValide));
    }

    #endregion

    #region Methodes

    /// <summary>
    /// Runs off the UI thread, started from OnContentRendered.
    /// </summary>
    private void CheckForUpdates()
    {
        UpdaterManagerRUIHelper.VerifierNouvelleVersion(this.viewModel.ManagerConfigurationDataVM.BandeauOscillant);
    }

    #endregion
}
