/*
 * Exposes a Modele to an analysis view: the constructor passes all callbacks to the base item and
 * keeps the project data, and the properties derive display values from the model's ETL settings
 * and last-run details. Publication status is computed on each read by searching the project's
 * published folders, and NbrLiens holds a link count set from outside with change notification.
 * The obsolescence overrides pick the menu label and decide whether the obsolete state may be
 * changed.
 */
using System;
using System.Linq;
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace App.Views
{
    /// <summary>
    /// VueModele d'un modèle dans l'analyse.
    /// </summary>
    internal class ModeleAnalyseVM : ItemAnalyseBaseVM
    {
        /// <summary>
        /// Project data searched by IsModelePublied for published folders.
        /// </summary>
        private readonly ProjetDataDC _ProjetDataDc;
        private int _NbrLiens;
        /// <summary>
        /// Property name computed once from the NbrLiens expression and reused by every change
        /// notification.
        /// </summary>
        private static readonly string NomProprieteNbrLiens = ReflexionHelper<ModeleAnalyseVM>.GetNomMembreAvecAjout(e => e.NbrLiens);

        internal ModeleAnalyseVM(Modele objetBinded, int largeur, int hauteur, bool isSupprimable, bool isEnEdition, ProjetDataDC projetDataDc, Action<IElementObsolete> action, Action<IElementObsolete> actionObsolete, Action<Func<ItemAnalyseBaseVM>> actionAjouter, Action<ItemAnalyseBaseVM> actionSelectionner, Action actionRafraichir, Func<string, ItemAnalyseBaseVM> fonctionRecherche, Action actionDebut, Action actionFin, Action<ItemAnalyseBaseVM> actionSupprimer)
            : base(objetBinded, largeur, hauteur, isSupprimable, isEnEdition, action, actionObsolete, actionAjouter, actionSelectionner, actionRafraichir, fonctionRecherche, actionDebut, actionFin, actionSupprimer)
        {
            _ProjetDataDc = projetDataDc;
            // Link count starts at 0 until set through NbrLiens.
            _NbrLiens = 0;
        }

        public Modele Modele
        {
            get { return (Modele)ObjetBinded; }
        }

        /// <summary>
        /// Dit si on doit afficher le nombre de lignes impactées.
        /// </summary>
        public bool IsLignesNotNeeded
        {
            // True when ETL loading is ADesactive for the model.
            get { return Modele.ChargementETL == EnumChargementETL.ADesactive; }
        }

        /// <summary>
        /// Calcul la chaine de caractère avec le nombre de lignes insérées / supprimées.
        /// </summary>
        public string NombreLigneImpactees
        {
            // Reads the load kind, insertion mode and last-run counts from the model and formats
            // them in InfoItemConso.
            get { return InfoItemConso(Modele.ChargementETL, Modele.ConfigurationETL.ModeInsertion.Valeur.ModeInsertion, Modele.DetailsDernierETL); }
        }

        private static string InfoItemConso(EnumChargementETL chargementEtl, EnumModeInsertion modeInsertion, DetailsDernierETL detailsDernierEtl)
        {
            // Only Incremental and Integral loads produce text; any other load kind, or an
            // insertion mode without a case, returns the empty string.
            if (chargementEtl.IsIn(EnumChargementETL.Incremental, EnumChargementETL.Integral))
            {
                switch (modeInsertion)
                {
                    case EnumModeInsertion.Append:
                        {
                            // Append reports added rows only.
                            return string.Format(MyTranslation.FW.Traduction.rs_ETLAfficherNombreDeLignesAjoutees, detailsDernierEtl.NbLigneAjouted);
                        }
                    case EnumModeInsertion.Supprimer:
                        {
                            // Supprimer reports added then deleted rows, one per line.
                            return string.Format(MyTranslation.FW.Traduction.rs_ETLAfficherNombreDeLignesAjoutees, detailsDernierEtl.NbLigneAjouted) + Environment.NewLine +
                                   string.Format(MyTranslation.FW.Traduction.rs_ETLAfficherNombreDeLignesSupprimees, detailsDernierEtl.NbLigneSupprimed);
                        }
                    case EnumModeInsertion.Update:
                        {
                            // Update reports added then modified rows.
                            return string.Format(MyTranslation.FW.Traduction.rs_ETLAfficherNombreDeLignesAjoutees, detailsDernierEtl.NbLigneAjouted) + Environment.NewLine +
                                   string.Format(MyTranslation.FW.Traduction.rs_ETLAfficherNombreDeLignesModifiees, detailsDernierEtl.NbLigneModified);
                        }
                    case EnumModeInsertion.UpSert:
                        {
                            // UpSert reports all three counts on three lines: added, deleted,
                            // modified.
                            return string.Format(MyTranslation.FW.Traduction.rs_ETLAfficherNombreDeLignesAjoutees, detailsDernierEtl.NbLigneAjouted) + Environment.NewLine +
                                   string.Format(MyTranslation.FW.Traduction.rs_ETLAfficherNombreDeLignesSupprimees, detailsDernierEtl.NbLigneSupprimed) + Environment.NewLine +
                                   string.Format(MyTranslation.FW.Traduction.rs_ETLAfficherNombreDeLignesModifiees, detailsDernierEtl.NbLigneModified);
                        }
                }
            }

            return string.Empty;
        }

        #region Surcharge IElementEntrant

        /// <summary>
        /// Retourne l'identiant de l'obet.
        /// </summary>
        public override String Identifiant
        {
            get { return Modele.Identifiant; }
        }

        /// <summary>
        /// Retourne le nom de l'objet.
        /// </summary>
        public override String Nom
        {
            get { return Modele.Nom; }
        }

        internal override String GetLibelleObsolete()
        {
            // Label for the toggle action: the make-obsolete text while not obsolete, otherwise
            // the cancel text.
            return !IsObsolete ? MyTranslation.FW.Traduction.rs_RendreModelObsolete : MyTranslation.FW.Traduction.rs_AnnulerObsolete;
        }

        #endregion

        /// <summary>
        /// Retourne le nom complet de l'objet.
        /// </summary>
        public String NomComplet
        {
            get { return Modele.NomComplet; }
        }

        /// <summary>
        /// Indique si la destination de l'item est un fichier CSV.
        /// </summary>
        public Boolean IsDestinationCSV
        {
            get
            {
                // True when the ETL destination type is CSV.
                return (Modele.ConfigurationETL.DestinationETL.DestinationType == EnumDestinationType.CSV);
            }
        }

        /// <summary>
        /// Indique si le modèle est publié ou pas.
        /// </summary>
        public bool IsModelePublied
        {
            // True when any published folder's model list contains this model; each read scans the
            // folders again.
            get { return _ProjetDataDc.DossiersPublied.FirstOrDefault(e => e.ObjetBinded.Modeles.Contains(Modele)) != null; }
        }

        /// <summary>
        /// Informations de la dernière exécution.
        /// </summary>
        public string DateDerniereExecutionEtlOk
        {
            get
            {
                // Without a successful run date the fixed no-information text is returned.
                if (!Modele.DetailsDernierETL.DateDernierETLOk.HasValue)
                {
                    return string.Format(MyTranslation.FW.Traduction.rs_AucuneInfoDisponiblePourDateDernierETL);
                }
                // Date and time are formatted separately with the current culture's short
                // patterns.
                return string.Format(MyTranslation.FW.Traduction.rs_ETLExecuteAvecSuccesLeXaY, Modele.DetailsDernierETL.DateDernierETLOk.Value.ToShortDateString(),
                                     Modele.DetailsDernierETL.DateDernierETLOk.Value.ToShortTimeString());
            }
        }

        #region Surcharge de Obsolète

        internal override Boolean CanModifierObsolete()
        {
            // An item not yet obsolete can always be changed; an obsolete one only when its
            // inheritance level is 0.
            return !IsObsolete || ObjetBinded.Obsolescence.Heritage.GetNiveauHeritage() == 0;
        }

        #endregion Surcharge de Obsolète

        /// <summary>
        /// Nombre de liens.
        /// </summary>
        public int NbrLiens
        {
            get { return _NbrLiens; }
            set
            {
                // Notification is raised on every set, even when the value does not change.
                _NbrLiens = value;
                OnPropertyChanged(NomProprieteNbrLiens);
            }
        }
    }
}
