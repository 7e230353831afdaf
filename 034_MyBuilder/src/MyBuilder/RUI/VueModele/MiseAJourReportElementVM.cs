/*
 * Builds a tree of checkable report cells, where each node wraps a ReportExecutionCellule and
 * keeps a link to its parent. Checking a node pushes the value down to its children and sets the
 * parent to checked, unchecked or indeterminate (null). A node built with obsolete elements opens
 * itself, and it also opens its direct parent and sets the parent's warning flag. ResolveRuptures
 * fills the label and detail and merges nodes that have a break with the same comment into the
 * first such node. ChargerSousReports loads checked reports that are not yet loaded and validates
 * their source, licence, edition and user rights, and GetDescendants collects checked nodes at
 * every depth.
 */
#region Usings

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.Helper;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.BI.Persistance.Interface;
using MyBuilder.BI.Persistance.NonSerializee;
using MyBuilder.BI.Projet;
using MyBuilder.RPC.Client;
using MyBuilder.RUI.VueModele.Helper;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RUI.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.FW;
using MyIdentity.BI.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Enum;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.VueModele.Regle.RepertoireObjet;
using MyKernel.RUI.VueModele.Regle.RepertoireTexteCommandes;
using MyOffice.FW.Csv.Export;
using MyOffice.FW.Csv.Import;
using MyOffice.FW.Generic;
using MyOffice.FW.SauverTableur;
using MyTranslation.FW;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.BI.MyEditeur.Config;
using MyBuilder.BI.MyEnum;
using MyBuilder.BI.MyObjet;
using GalroVik.RUI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele.Classe;
using MyOffice.FW;
using MyOffice.FW.Livre;

#endregion

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Représente un élément de report.
    /// </summary>
    public sealed class MiseAJourReportElementVM : VueModeleBase<ReportExecutionCellule>, IMyGroupeVM
    {
        #region Variables privées

        /// <summary>
        /// Holds break nodes whose comment matches this node's. ResolveRuptures fills it on the
        /// first node registered for that comment, after removing them from the root list.
        /// </summary>
        private readonly List<MiseAJourReportElementVM> MergedChildren;
        /// <summary>
        /// Backs Liste. It is observable so that bindings see children being added and removed.
        /// </summary>
        private readonly ObservableCollection<MiseAJourReportElementVM> ChildElements;
        private string libelle;
        /// <summary>
        /// Each property name is resolved once from its lambda and reused by the setter's change
        /// notification.
        /// </summary>
        private static readonly string LibellePropertyName = ReflexionHelper<MiseAJourReportElementVM>.GetNomMembreAvecAjout(p => p.Libelle);

        private string detail;
        private static readonly string DetailPropertyName = ReflexionHelper<MiseAJourReportElementVM>.GetNomMembreAvecAjout(p => p.Detail);

        private readonly MiseAJourReportElementVM parent;
        private readonly RegleLambda regleObsolete;
        private bool isOuvert;
        private static readonly string IsOuvertPropertyName = ReflexionHelper<MiseAJourReportElementVM>.GetNomMembreAvecAjout(p => p.IsOuvert);

        private static readonly string IsCheckedPropertyName = ReflexionHelper<MiseAJourReportElementVM>.GetNomMembreAvecAjout(p => p.IsChecked);

        private bool isEnabled;
        private static readonly string IsEnabledPropertyName = ReflexionHelper<MiseAJourReportElementVM>.GetNomMembreAvecAjout(p => p.IsEnabled);

        private bool isEnfantHasWarning;
        private static readonly string IsEnfantHasWarningPropertyName = ReflexionHelper<MiseAJourReportElementVM>.GetNomMembreAvecAjout(p => p.IsEnfantHasWarning);

        /// <summary>
        /// Taken from the ReportBuilder at construction. It stays 0 when no builder is passed, so
        /// the obsolete rule then always succeeds.
        /// </summary>
        private readonly int nombreElementsObsoletes;

        #endregion

        #region Constructeurs

        internal MiseAJourReportElementVM(ReportExecutionCellule c, MiseAJourReportElementVM e, string n, string s, bool @as, ReportBuilder by = null) : base(c)
        {
            ChildElements = new ObservableCollection<MiseAJourReportElementVM>();
            MergedChildren = new List<MiseAJourReportElementVM>();

            parent = e;
            Libelle = n;
            Detail = s;
            IsEnabled = true;
            IsEnfantHasWarning = false;

            if (by != null)
            {
                nombreElementsObsoletes = by.NombreElementsObsoletes();
            }

            //Règle

            regleObsolete = new RegleLambda(() =>
            {
                // For a count of 3 this returns a failure with the plural message formatted with
                // 3. For 1 it uses the singular message, and for 0 it reports success.
                if (GetNombreElementsObsoletes() > 0)
                {
                    return new RetourAvecErreur(false,
                        GetNombreElementsObsoletes() > 1
                            ? string.Format(
                                Traduction.rs_CeReportContient0ElementsObsoletes, GetNombreElementsObsoletes()
                            )
                            : Traduction.rs_CeReportContientUnElementObsolete);
                }

                return RetourAvecErreur.OperationReussie;
            });

            // The rule is evaluated here so that IsRespected reflects the obsolete count before
            // the open state is chosen below.
            RegleElementObsolete.Verifier();

            //On ouvre

            if (RegleElementObsolete.IsRespected)
            {
                IsOuvert = @as;
            }
            else
            {
                // Only the direct parent is opened and flagged, so the warning shows one level up;
                // grandparents are left unchanged.
                if (GetParent() != null)
                {
                    GetParent().IsOuvert = true;
                    GetParent().IsEnfantHasWarning = true;
                }

                IsOuvert = true;
            }
        }

        #endregion

        #region Propriétés

        /// <summary>
        /// Exposes the child collection, typed for this class and also through the non-generic
        /// IMyGroupe.Liste.
        /// </summary>
        public ObservableCollection<MiseAJourReportElementVM> Liste => ChildElements;
        IList IMyGroupe.Liste => Liste;

        public string Libelle
        {
            get => libelle;
            private set
            {
                libelle = value;
                OnPropertyChanged(LibellePropertyName);
            }
        }

        public string Detail
        {
            get => detail;
            private set
            {
                detail = value;
                OnPropertyChanged(DetailPropertyName);
            }
        }

        /// <summary>
        /// Shows the label alone, or the label with the detail on a second line. For example,
        /// "Ventes" and "Serveur A" give "Ventes\nServeur A".
        /// </summary>
        public string ToolTip => $"{Libelle}{(string.IsNullOrEmpty(Detail) ? "" : "\n" + Detail)}";

        /// <summary>
        /// True when the cell holds either a loaded report or a report group.
        /// </summary>
        public bool IsReport => ObjetBinded.ReportCharged != null || ObjetBinded.GroupeReport != null;

        internal MiseAJourReportElementVM GetParent() => parent;
        IMyGroupe IMyComposite.Parent => GetParent();

        public RegleLambda RegleElementObsolete => regleObsolete;

        public bool IsOuvert
        {
            get => isOuvert;
            set
            {
                isOuvert = value;
                OnPropertyChanged(IsOuvertPropertyName);
            }
        }

        /// <summary>
        /// The three-state value is stored on the bound cell. A disabled node ignores writes but
        /// still raises the notification. A change updates the parent, and a non-null value is then
        /// pushed to every child, even when the value did not change.
        /// </summary>
        public bool? IsChecked
        {
            get => ObjetBinded.IsChecked;
            set
            {
                if (IsEnabled)
                {
                    if (value != IsChecked)
                    {
                        //Element
                        ObjetBinded.IsChecked = value;
                        if (GetParent() != null)
                        {
                            // The parent becomes the new value only if every sibling now has it,
                            // and null otherwise. For example, with siblings [true, false],
                            // setting the false one to true makes the parent true. The parent's
                            // own setter repeats this upward toward the root.
                            GetParent().IsChecked = GetParent().Liste.All(p => p.IsChecked == value) ? value : (bool?)null;
                        }
                    }

                    //Sous-enfants
                    if (value != null)
                    {
                        // Null is only a derived, mixed state, so it is never pushed down. Each
                        // child's setter recurses into its own children, and children that already
                        // match change nothing upward.
                        foreach (var i in Liste)
                        {
                            i.IsChecked = value;
                        }
                    }

                }

                OnPropertyChanged(IsCheckedPropertyName);
            }
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                OnPropertyChanged(IsEnabledPropertyName);
            }
        }

        public bool IsEnfantHasWarning
        {
            get => isEnfantHasWarning;
            set
            {
                isEnfantHasWarning = value;
                OnPropertyChanged(IsEnfantHasWarningPropertyName);
            }
        }

        private int GetNombreElementsObsoletes() => nombreElementsObsoletes;

        public string LibelleNombreElementsObsoletes => $"{GetNombreElementsObsoletes()} {(GetNombreElementsObsoletes() > 1 ? Traduction.rs_ElementsObsoletes : Traduction.rs_ElementObsolete)}";

        #endregion

        #region Méthodes

        /// <summary>
        /// Walks the tree depth-first and yields checked nodes in pre-order, excluding this node
        /// itself. Unchecked nodes are not yielded, but their children are still visited. When
        /// notCharged is false, an unloaded cell is skipped together with its whole subtree.
        /// </summary>
        internal IEnumerable<MiseAJourReportElementVM> GetDescendants(bool notCharged)
        {
            foreach (var element in Liste)
            {
                //On ne prend pas les éléments non chargés (pas besoin)
                if (notCharged || element.ObjetBinded.IsCharged)
                {

                    if (element.IsChecked == true)
                    {
                        yield return element;
                    }

                    foreach (var subElement in element.GetDescendants(notCharged))
                    {
                        yield return subElement;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the label and detail from the bound cell, then handles breaks.
        /// listesPourRupture is shared across calls and keeps the first node seen for each comment.
        /// A later node with an equal comment (ordinal string equality) is removed from
        /// rootRuptures.Liste and attached to that first node. For comments "A", "B", "A", the
        /// third node moves under the first. Callers iterating rootRuptures.Liste need a copy,
        /// because it is modified here.
        /// </summary>
        internal void ResolveRuptures(IManagerReport manager, List<Tuple<MiseAJourReportElementVM, string>> listesPourRupture, MiseAJourReportElementVM rootRuptures)
        {
            Libelle = LibelleReportHelper.GetLibelleReport(ObjetBinded, ObjetBinded.Cellule, true, false);

            //On met à jour les informations

            var modeleSource = ObjetBinded.GetModeleDossierSource(manager, false);

            //Info connexion

            if (!modeleSource.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(modeleSource);
                Detail = modeleSource.MessageErreur;
                // This must come before IsEnabled = false, because the IsChecked setter ignores
                // writes once the node is disabled. The order leaves the failed node unchecked and
                // locked.
                IsChecked = false;
                IsEnabled = false;
            }
            else
            {
                // On success, the result carries the model, folder and source used to build the
                // sub-label.
                var (modele, dossier, source) = modeleSource.Retour;
                Detail = LibelleReportHelper.GetSousLibelleReport(manager, ObjetBinded, modele, dossier, source);
            }

            //Rupture

            if (ObjetBinded.HasRupture())
            {
                var commentaire = ObjetBinded.Cellule.Commentaire;

                var trouver = listesPourRupture.FirstOrDefault(_ => _.Item2 == commentaire);
                if (trouver != null)
                {
                    rootRuptures.Liste.Remove(this);
                    trouver.Item1.MergedChildren.Add(this);
                }
                else
                {
                    listesPourRupture.Add(Tuple.Create(this, commentaire));
                }
            }
        }

        /// <summary>
        /// Does nothing for nodes that are not fully checked or are already loaded. A load failure
        /// is added to the shared retourAvecErreur and ends the call. Otherwise validation errors
        /// are added for each sub-report of a multi-report, or for the single report.
        /// </summary>
        internal void ChargerSousReports(IManagerReport manager, IPersistanceReport persistanceReportRun, RetourAvecListErreur retourAvecErreur)
        {
            //On charge complètement

            if (IsChecked != true || ObjetBinded.IsCharged)
            {
                return;
            }

            //Modèle

            var retourReport = ChargementReportHelper.ChargerReport(manager, ObjetBinded.GroupeReport.Item1, persistanceReportRun);

            if (!retourReport.IsOperationReussie)
            {
                retourAvecErreur.Erreurs.Add(retourReport.ToRetourAvecErreur());
                return;
            }

            // The cast assumes the loader returns a ReportBuilder; any other type throws
            // InvalidCastException.
            var groupeReport = (ReportBuilder)retourReport.Retour;

            if (groupeReport.IsMultiReport)
            {
                foreach (var currentReport in groupeReport.SousReportList)
                {
                    var retourErreurs = ValiderReport(currentReport);
                    retourAvecErreur.Erreurs.AddRange(retourErreurs.Erreurs);
                }
            }
            else
            {
                var retourErreurs = ValiderReport(groupeReport);
                retourAvecErreur.Erreurs.AddRange(retourErreurs.Erreurs);
            }

            // The report is assigned even when validation added errors, and the caller decides
            // from retourAvecErreur.
            ObjetBinded.AffecterReport(groupeReport);
        }

        /// <summary>
        /// On charge les informations de connexion de la source.
        /// </summary>
        private RetourAvecListErreur ValiderReport(ReportExecutableBase report)
        {
            var retourAvecListErreur = new RetourAvecListErreur();

            //Récupère la source

            var retourValiditeSource = report.Source.IsValide();
            if (!retourValiditeSource.IsOperationReussie)
            {
                // The message has the form "Source 'name' : reason", using the source name.
                retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, "Source '" + report.Source.Nom + "' : " + retourValiditeSource.MessageErreur));
                return retourAvecListErreur;
            }

            //Test la licence si le modèle est blacklisté

            if (report.Modele is Modele modele && report.Source.GetSource() is SourceProjetBuilder sourceProjet)
            {
                //Si ne charge pas la licence, pas besoin

                if (modele.InfoExtension.IsLicenceCommerciale)
                {
                    // For a commercial-licence model, the account's extensions are fetched by
                    // source name and checked against the model. The model's inside properties are
                    // then refreshed from the check result.
                    var retourExts = sourceProjet.PersistanceProjet.GetAuthentification().GetExtensions(report.Source.Nom);
                    if (!retourExts.IsOperationReussie)
                    {
                        retourAvecListErreur.Erreurs.Add(retourExts.ToRetourAvecErreur());
                    }

                    var retourCheckExts = LicenceCommercialeHelper.HasExtensionValide(modele, retourExts.Retour);
                    if (!retourCheckExts.IsOperationReussie)
                    {
                        retourAvecListErreur.Erreurs.Add(retourCheckExts.ToRetourAvecErreur());
                    }

                    //On recharge les propriétés
                    modele.InfoExtension.SetProprietesInside(retourCheckExts.Retour.IsInside, retourCheckExts.Retour.CleEditeurInside, retourCheckExts.Retour.NomEditeurInside);
                }
                //On exporte pas les modèles non-serialised

                else if (!sourceProjet.PersistanceProjet.InfoCompte.Edition.IsAutoriseModelesNonSerialised())
                {
                    retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_ModelesNonSerializedNonUtilisablesEditionStarter));
                }

                // This applies regardless of the licence branch above: web-service client and
                // provider models are rejected when the edition does not allow them.
                if (!sourceProjet.PersistanceProjet.InfoCompte.Edition.IsAutoriseModelesWebService() && modele.GetTypeModele().IsIn(EnumTypeModele.WebServiceClient, EnumTypeModele.WebServiceProvider))
                {
                    retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_ModelesWebServiceNonUtilisablesEditionStarter));
                }

                //Gestions utilisateurs

                if (!sourceProjet.PersistanceProjet.Projet.GestionUtilisateurs.IsCharged)
                {
                    // User management is loaded on demand, because the permission check below
                    // reads it.
                    var retourGestionUser =
                        sourceProjet.PersistanceProjet.ChargerGestionUtilisateursComplete(
                            sourceProjet.PersistanceProjet.Projet.GestionUtilisateurs, sourceProjet.UtilisateurLogged,
                            true);
                    if (!retourGestionUser.IsOperationReussie)
                    {
                        retourAvecListErreur.Erreurs.Add(retourGestionUser.ToRetourAvecErreur());
                    }
                }

                if (sourceProjet.PersistanceProjet.Projet.GestionUtilisateurs.CanUtilisateurLoggedUtiliserModele(modele, sourceProjet.UtilisateurLogged) == EnumAutorisation.NonAutorise)
                {
                    // Unlike the source error above, this message is prefixed with the report
                    // name.
                    retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, "Source '" + ObjetBinded.GetNomReport() + "' : " + string.Format(Traduction.rs_ModeleNonPubliedOuNonAccessible, modele.NomComplet)));
                }

                //Licence

                if (sourceProjet.LicenceLogged != null)
                {
                    if (!sourceProjet.LicenceLogged.IsAutoriserAfficherElement(modele))
                    {
                        string message;
                        // The message names the extension only when the model has one.
                        if (string.IsNullOrEmpty(modele.InfoExtension.NomExtension))
                        {
                            message = string.Format(Traduction.rs_VotreLicenceNePermetPasAccesModeleX, modele.NomComplet);
                        }
                        else
                        {
                            message = String.Format(Traduction.rs_VotreLicenceNePermetPasAccesModeleXDeLExtensionY, modele.NomComplet,
                            modele.InfoExtension.NomExtension);
                        }

                        retourAvecListErreur.Erreurs.Add(
                            new RetourAvecErreur(false, message));
                    }
                }
            }

            return retourAvecListErreur;
        }

        #endregion


    }
}
