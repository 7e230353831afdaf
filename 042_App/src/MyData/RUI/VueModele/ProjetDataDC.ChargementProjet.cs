/*
 * Holds three actions on the project view model that show their results in dialogs or windows.
 * VerifierProblemes asks the user to confirm, then collects problems off the calling thread and
 * reports them. ChargerProjet loads the project in a fixed order: the tree, the links to source
 * models, user rights, item collections, the datawarehouse connection, published folders, OAuth
 * tokens and languages. It then starts model loading. The model-loading task is kept in
 * tacheChargementModeles, which AfficherElementsObsoletes awaits before it opens its window. Both
 * of those methods set the loading label in ManagerConfigurationDataVM.
 */
using App.Views;
using MyData.BI.Classe;
using MyData.RUI.Vue.ListeSource;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.ListeSource;
using MyData.RUI.VueModele.ODataSchema;
using MyDatabase.Interface.Enum;
using IxbeRix.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.ListeSource;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Win32;
using GalroVik.RUI.Classe;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Extension;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Resource;
using GalroVik.RUI.Theme;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Extension;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.ListeSource;
using MyIdentity.BI.Service.Interface;
using MyIdentity.BI.VueModele;
using MyKernel.BI.BI.BIEntity;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Collection;
using MyKernel.BI.BI.Collection.Base;
using MyKernel.BI.BI.Epure;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Serialisation;
using MyKernel.BI.BI.VueModele;
using MyKernel.BI.Helper;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Persistance.Enum;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Weaver;
using MyKernel.Engine.Enum;
using MyKernel.Engine.Service.Composite;
using MyKernel.Engine.Service.Composite.Asservissement;
using MyKernel.Engine.Service.Composite.Ordonnancement;
using MyKernel.Engine.Service.Composite.ResultatETL;
using MyKernel.Engine.Service.Serialisation;
using MyKernel.Engine.Service.Transformation;
using MyKernel.Engine.Transformation;
using MyKernel.RUI.Composant.Interface;
using MyKernel.RUI.Resource;
using MyKernel.RUI.Service;
using MyKernel.RUI.Service.Helper;
using MyKernel.RUI.Stockage.Collection;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Converter;
using MyKernel.RUI.VueModele.Extension;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.ListeSource;
using MyPersistance.FW.Persistance;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.Classe;
using MyTableur.FW.Interface;
using MyTranslation.FW;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using MyWindow = GalroVik.RUI.Vue.Fenetres.MyWindow;
namespace MyData.RUI.VueModele
{
    /// <summary>
    /// Classe ProjetDataDC
    /// </summary>
    public sealed partial class ProjetDataDC
    {
        #region Methodes

        /// <summary>
        /// VerifierProblemes
        /// </summary>
        internal async void VerifierProblemes()
        {
            // Only an explicit No stops here; every other dialog result goes on to the
            // long-running check.
            if (Prompt.ShowQuestion(Traduction.rs_OperationPlusieursMinutesVVContinuer) != EnumDialogResult.No)
            {
                // Task.Run moves the problem census off the calling thread, and the result is
                // awaited before any dialog is shown.
                var result = await Task.Run(this.RecenserLesProblemesAsync);
                if (!result.IsOperationReussie)
                {
                    // Error messages are separated by a blank line, e.g. two errors "A" and "B" give
                    // "A", empty line, "B" in the message's detail.
                    var full = string.Join(Environment.NewLine + Environment.NewLine, result.Erreurs.Select(p => p.MessageErreur));
                    // The whole joined error text goes into the dialog's detail, while the main
                    // message stays a fixed translated text.
                    Prompt.ShowMessage(Traduction.rs_ElementsSuivantsOntProblemes, EnumCustomDialogIcons.Warning, detail: full);
                }
                else
                {
                    Prompt.ShowInformation(Traduction.rs_AucunProblemeDetected);
                }
            }
        }

        /// <summary>
        /// AfficherElementsObsoletes
        /// </summary>
        internal async void AfficherElementsObsoletes()
        {
            // The loading flag and label are set before the wait, so the interface shows loading
            // while model loading finishes.
            DataDC.ManagerConfigurationDataVM.IsChargementEnCours = true;
            DataDC.ManagerConfigurationDataVM.LibelleChargementEnCours = Traduction.rs_ChargementProjetEnCours;

            WindowHelper.SetCursorWait();

            // Awaits the task stored by ChargerProjet. If ChargerProjet has not yet reached that
            // assignment, this awaits whatever tacheChargementModeles holds at that moment.
            await tacheChargementModeles;

            // If the awaited task throws, the exception leaves this async void method before the
            // cursor and loading flag are reset.
            WindowHelper.SetCursorNull();

            // Only the flag is cleared here; the loading label keeps its last value.
            DataDC.ManagerConfigurationDataVM.IsChargementEnCours = false;

            // The window is created only after model loading has completed, so the view model is
            // built on loaded models.
            var vueModele = new ObsoleteElementsViewModel(this);
            WindowManager.ShowWindow(new TreeSelectionWindow2(vueModele), vueModele, true, true);
        }

        /// <summary>
        /// ChargerProjet
        /// </summary>
        internal async void ChargerProjet()
        {
            // Everything up to the first incomplete await in ChargerModele runs synchronously on
            // the caller, because each CallAndWait blocks until its async work ends.
            this.DataDC.ManagerConfigurationDataVM.LibelleChargementEnCours = Traduction.rs_ChargementProjetEnCours;
            // This single persistence client is reused for the tree, link and OAuth token reads
            // below.
            var clientLecture = this.GetPersistance();
            AsyncHelper.CallAndWait(() => this.ChargerArborescenceAsync(clientLecture));

            this.DataDC.ManagerConfigurationDataVM.LibelleChargementEnCours = Traduction.rs_RecuperationLiensModeleSourceEnCours;

            RetourAvecListErreur retour = AsyncHelper.CallAndWait(() => this.RecupererLiensModeleSourceAsync(clientLecture));
            // A failed link retrieval is reported to the user, but loading goes on with the
            // remaining steps.
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
            }

            this.DataDC.ManagerConfigurationDataVM.LibelleChargementEnCours = Traduction.rs_ChargementProjetEnCours;
            // Rights are computed after the tree is loaded, from the project right, the logged
            // user and the bound object.
            this.DroitUtilisateurLogued = DroitChecker.GetDroit(this.Droit, this.GetSourceProjetClient().UtilisateurLogged, this.ObjetBinded);

            // Liste must exist before the connection lookup below, because that lookup searches
            // this collection.
            this.Liste = new MyObservableItemProjetCollection(this.ObjetBinded.Liste, this.GetUndoRedoManager(), this, this.GetSourceProjetClient(), this, this.ObjetBinded, this.GetSelecteurItemsProjet(), true);
            // First throws if the project has no datawarehouse connection, which aborts
            // loading in this async void method.
            this.SetConnexion(this.Liste.OfType<ConnexionItemVM>().First(p => p.IsDatawarehouse));

            this.GetConnexion().IsOuvert = true;

            // Calling the selection handler with null arguments refreshes the state that depends
            // on the hierarchy selection, as if the selection had just changed.
            this.OnHierarchieSelectionChanged(null, null);

            // This runs synchronously, before the item collection is rebuilt.
            this.ChargerModelesCyritiaETMiseAJourModelesObsoletes();

            // itemsProjet starts as a new empty list wrapped in its own collection, replacing any earlier
            // contents.
            this.itemsProjet = new List<ItemProjetBase>();
            this.SetItems(new MyObservableItemProjetCollection(this.itemsProjet, this.GetUndoRedoManager(), this, this.GetSourceProjetClient(), this, this.ObjetBinded, this.GetSelecteurItemsProjet(), true));

            // The published folders collection wraps the bound object's DossierPublies, and it is
            // sorted once, right after it is built.
            this.DossiersPublied = new MyObservableDossierHierarchieCollectionBase(this.ObjetBinded.DossierPublies, this, this.GetUndoRedoManager(), this.hierarchieSelector);
            this.DossiersPublied.TrierDossiers();

            // The source list is built only after Items and DossiersPublied have been assigned,
            // since it receives this view model.
            this.ListeSourceItemsProjet = new ListeSourceProjet(this);

            this.ReinitialiserChargementModelesDatawarehouse();

            // Token loading blocks like the earlier reads and uses the same client.
            AsyncHelper.CallAndWait(() => this.ChargerTokensOAuthAsync(clientLecture));


            this.ChargerLanguesProjet();

            // The task is stored before ChargerModele awaits it, so AfficherElementsObsoletes can wait
            // on it.
            this.tacheChargementModeles = this.ChargerModelesAsync();

            // ChargerModele is awaited, so ChargerProjet gives control back to its caller here if
            // that call has not yet completed; callers of this async void method cannot await it.
            await this.ChargerModele();
        }

        #endregion Methodes
    }
}
