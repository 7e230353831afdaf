/*
 * Presents one filter of a query to the UI. It reads the bound Filtre model to build header pieces
 * (aggregation, field name, operator, values and formula text) and raises property changes when
 * they must be redrawn. Toggling the active or visible flag goes through ChangerPropriete actions
 * run by an UndoRedoManager, whose apply callbacks reach the same setters used directly. Changing
 * the active flag also re-checks the parent group's compatibility rule, notifies the group chain
 * and calls back to update the filter count. A rule and an obsolete-field warning are created at
 * construction, and SetChampSubstitution swaps a replaced field and refreshes the header.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Media;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur;
using MyKernel.BI.MyManager.Classe;
using GalroVik.RUI.Vue.Resources;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    #region FiltreVM

    public partial class FiltreVM : FiltreBaseVM<Filtre>, IActivable, IElementObsoleteRemplacable
    {
        #region Membres de la class

        /// <summary>
        /// Supplies the effective formula language read by TexteFormule.
        /// </summary>
        private readonly ManagerProjetClient manager;
        /// <summary>
        /// Optional callback run after the active flag changes; may be null.
        /// </summary>
        private readonly Action updateNbreFiltres;
        /// <summary>
        /// Called only when ReglesPourObsolescences is enumerated; it supplies the first rule
        /// yielded.
        /// </summary>
        private readonly Func<RegleBase> getObsolescenceAVerifier;
        private readonly Projet projet;

        private readonly RegleFiltreVM regleFiltre;
        private readonly RegleFiltreUtiliseChampObsolete regleChampObsoleteFiltre;

        /// <summary>
        /// Property names passed to OnPropertyChanged, computed once per type from the member
        /// expressions.
        /// </summary>
        private static readonly string nomIsActifUndoRedo = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.IsActifUndoRedo);
        private static readonly string nomIsAfficherUndoRedo = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.IsAfficherUndoRedo);
        private static readonly string nomAgregation = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.Agregation);
        private static readonly string nomNomChamp = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.NomChamp);
        private static readonly string nomParentheseClose = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.ParentheseClose);
        private static readonly string nomOperateur = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.Operateur);
        private static readonly string nomValeurs = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.Valeurs);
        private static readonly string nomIsTexteDynamique = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.IsTexteDynamique);

        /// <summary>
        /// Public so that other code can raise or match the TexteFormule change by name.
        /// </summary>
        public static readonly string TexteFormuleName = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.TexteFormule);

        private static readonly string nomToujoursAppliquerLibelle = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.ToujoursAppliquerLibelle);
        private static readonly string nomForegroundCouleurProduit = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.ForegroundCouleurProduit);
        private static readonly string nomForegroundGris = ReflexionHelper<FiltreVM>.GetNomMembreAvecAjout(o => o.ForegroundGris);

        #endregion

        #region Accesseurs public

        public RegleFiltreVM RegleFiltreVM
        {
            get
            {
                return regleFiltre;
            }
        }
        public RegleFiltreUtiliseChampObsolete RegleFiltreUtiliseChampObsolete
        {
            get
            {
                return regleChampObsoleteFiltre;
            }
        }

        /// <summary>
        /// Writing this property reaches beyond the model. Parent is dereferenced without a check,
        /// so the filter must already belong to a group when it is set. The setter then raises the
        /// undo-redo flag and both brushes, whose values depend on IsActif, re-verifies this
        /// filter's rules and invokes the count callback if there is one.
        /// </summary>
        public bool IsActif
        {
            get
            {
                return ObjetBinded.IsActif;
            }
            set
            {
                ObjetBinded.IsActif = value;
                Parent.RegleCompatiblitesFiltres.Verifier();
                Parent.NotifyParentChanged();
                OnPropertyChanged(nomIsActifUndoRedo);
                OnPropertyChanged(nomForegroundCouleurProduit);
                OnPropertyChanged(nomForegroundGris);
                RegleHelper.Verifier(Regles);
                updateNbreFiltres?.Invoke();
            }
        }
        /// <summary>
        /// The change is wrapped in an action holding the old and new values. Applying it calls
        /// ApplyIsActif, which goes through IsActif, so undo and redo replay all of its side
        /// effects.
        /// </summary>
        public bool IsActifUndoRedo
        {
            get
            {
                return this.IsActif;
            }
            set
            {
                ChangerPropriete<FiltreVM, bool> actionChangement = new ChangerPropriete<FiltreVM, bool>(
                                 this,
                                 ApplyIsActif,
                                 IsActif,
                                 value,
                                 string.Format(Traduction.rs_ModificationActivationFiltre, this.GetLibelleEntete()));

                // Without an instance manager, the action goes through the static Do instead.
                if (_UndoRedoManager != null)
                    _UndoRedoManager.AjouterEtDo(actionChangement);
                else
                    UndoRedoManager.Do(actionChangement);

                // The parent rule check and notification run once more after the action, on top of
                // those done inside IsActif.
                Parent.RegleCompatiblitesFiltres.Verifier();
                Parent.NotifyParentChanged();
            }
        }
        private bool GetIsAfficher()
        {
            return ObjetBinded.IsAfficher;
        }
        /// <summary>
        /// Unlike IsActif, this raises only IsAfficherUndoRedo and leaves the parent group and the
        /// rules untouched.
        /// </summary>
        private void SetIsAfficher(bool value)
        {
            ObjetBinded.IsAfficher = value;
            OnPropertyChanged(nomIsAfficherUndoRedo);
        }
        public bool IsAfficherUndoRedo
        {
            get
            {
                return GetIsAfficher();
            }
            set
            {
                ChangerPropriete<FiltreVM, bool> actionChangement = new ChangerPropriete<FiltreVM, bool>(
                                this,
                                ApplyIsAfficher,
                                GetIsAfficher(),
                                value,
                                (string.Format(Traduction.rs_ModificationVisibiliteFiltre, this.GetLibelleEntete())));

                if (_UndoRedoManager != null)
                    _UndoRedoManager.AjouterEtDo(actionChangement);
                else
                    UndoRedoManager.Do(actionChangement);
            }
        }
        private bool IsAgregationActive()
        {
            return ObjetBinded.Agregation.IsAgreged();
        }

        /// <summary>
        /// Together with ParentheseClose this wraps NomChamp. Both are null without aggregation;
        /// otherwise the header reads the aggregation label, "(", the field, then ")".
        /// </summary>
        public string Agregation
        {
            get
            {
                if (IsAgregationActive())
                {
                    return ObjetBinded.Agregation.GetLibelle() + "(";
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Builds the field reference shown in the header. For a user filter whose field belongs to
        /// a Modele, it starts with the model's full name in parentheses. A Table owner adds its
        /// alias and a dot, and a sub-report field with a parent ends with "##" and the parent's
        /// name. A field C on table alias T with sub-report parent P gives "T.C##P". With no field
        /// the result is empty.
        /// </summary>
        public string NomChamp
        {
            get
            {
                string retour = string.Empty;
                if (ObjetBinded.Champ is not null)
                {
                    if (ObjetBinded is MyKernel.BI.Securite.Classe.FiltreUtilisateur)
                    {
                        Modele model = ObjetBinded.Champ.Owner as Modele;
                        if (model != null)
                        {
                            retour = "(" + model.NomComplet + ")";
                        }
                    }
                    Table table = ObjetBinded.Champ.Owner as Table;
                    if (table != null)
                    {
                        retour += table.Alias + ".";
                    }
                    
                    retour += ObjetBinded.Champ.Nom;
                    if ((ObjetBinded.Champ).IsChampDeSousReport && ObjetBinded.Champ.Parent != null)
                    {
                        retour += "##" + ObjetBinded.Champ.Parent.Nom;
                    }
                    
                }
                return retour;
            }
        }
        public string ParentheseClose
        {
            get
            {
                if (IsAgregationActive())
                {
                    return ")";
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// The negation word and a space come first when IsNot is set, and the whole text is
        /// lowercased.
        /// </summary>
        public string Operateur
        {
            get
            {
                string txt = string.Empty;
                if (IsNot)
                {
                    txt = Traduction.rs_Non + " ";
                    
                }
                return (txt + OperateurHelper.GetLibelle(ObjetBinded.Operateur, true, true)).ToLower();
                
            }
        }

        /// <summary>
        /// Each case-insensitive occurrence of the empty-value text in the header value is replaced
        /// by the same text without its first and last characters. The resource must be at least
        /// two characters long, or Substring throws.
        /// </summary>
        public string Valeurs
        {
            get
            {
                return ObjetBinded.EnteteValeur.Remplacer(
                    Traduction.rs_Vide,
                    Traduction.rs_Vide.Substring(1, Traduction.rs_Vide.Length - 2), //enlève les guillemets
                    StringComparison.OrdinalIgnoreCase);
            }
        }
        /// <summary>
        /// True only when the model flag is set and a field is present.
        /// </summary>
        public bool IsTexteDynamique
        {
            get
            {
                return ObjetBinded.IsTexteDynamique && ObjetBinded.Champ != null;
            }
        }

        /// <summary>
        /// Reading this can change the model: when the formula's language differs from the
        /// manager's effective language, the formula is first switched and retranslated. Its
        /// identifiers are then translated to field names in the context of the filter's owner, and
        /// line breaks are removed so the formula fits on one line.
        /// </summary>
        public string TexteFormule
        {
            get
            {
                EnumLangue langueFormule = manager.GetLangueEffectivePourFormule();
                if (langueFormule != ObjetBinded.TexteFormuleTelbeZa.Langue)
                {
                    ObjetBinded.TexteFormuleTelbeZa.SetLangueEtTraduire(langueFormule);
                }
                return MoteurTraductionChampFormule.TraduireIdentifiantEtNom(
                    ObjetBinded.TexteFormuleTelbeZa,
                    new ContainerGenerateurIdentifiantChamp(ObjetBinded.Owner),
                    EnumSensTraductionChamp.IdentifiantVersNom,
                    projet
                    ).Remplacer(Environment.NewLine, string.Empty, StringComparison.OrdinalIgnoreCase);

            }
        }

        /// <summary>
        /// Null when the filter always applies; otherwise a message naming the field, with an empty
        /// slot if there is no field.
        /// </summary>
        public string ToujoursAppliquerLibelle
        {
            get
            {
                return ObjetBinded.IsToujoursAppliqued ? null : string.Format(MyTranslation.FW.Traduction.rs_AppliquesUniquementRequetesSurTableChampX, this.ObjetBinded.Champ?.Nom);
            }
        }
        /// <summary>
        /// Both brushes turn to the same grey when the filter is inactive.
        /// </summary>
        public SolidColorBrush ForegroundCouleurProduit
        {
            get
            {
                return (!this.IsActif ? Couleurs.GrisBA : CouleursProduit.SolidColorBrushProduit);
            }
        }
        public SolidColorBrush ForegroundGris
        {
            get
            {
                return (!this.IsActif ? Couleurs.GrisBA : Couleurs.Gris32Foreground);
            }
        }

        /// <summary>
        /// True only for an inherited filter whose owner is a Modele with a commercial-licence
        /// extension. MessageLicenceCommeciale then names that extension, and is empty otherwise.
        /// </summary>
        public bool IsSousLicenceCommerciale
        {
            get
            {
                return (this.IsHerited && (this.ObjetBinded.Owner is Modele model) && model.InfoExtension.IsLicenceCommerciale);
            }
        }
        public string MessageLicenceCommeciale
        {
            get
            {
                return (this.IsSousLicenceCommerciale ? string.Format(MyTranslation.FW.Traduction.rs_FiltreProtegedParExtension0, (this.ObjetBinded.Owner as Modele).InfoExtension.NomExtension) : string.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Raises every header property so bindings reread them after the model changes;
        /// TexteFormule is raised only when IsTexteDynamique is false.
        /// </summary>
        public void MettreAJoutEntete()
        {
            OnPropertyChanged(nomAgregation);
            OnPropertyChanged(nomNomChamp);
            OnPropertyChanged(nomParentheseClose);
            OnPropertyChanged(nomOperateur);
            OnPropertyChanged(nomValeurs);
            OnPropertyChanged(nomToujoursAppliquerLibelle);
            OnPropertyChanged(nomForegroundCouleurProduit);
            OnPropertyChanged(nomForegroundGris);
            OnPropertyChanged(nomIsTexteDynamique);
            OnPropertyChanged(nomIsAfficherUndoRedo);
            if (!IsTexteDynamique)
            {
                OnPropertyChanged(TexteFormuleName);
            }
        }

        #region Constructeur et sélecteurs


        /// <summary>
        /// The filter rule is added to Regles without being checked here, while the obsolete-field
        /// rule is checked at once and added to Avertissements.
        /// </summary>
        protected internal FiltreVM(Filtre filtre,ManagerProjetClient manager,
            UndoRedoManager undoRedoManager,ISelecteur selecteur, Action updateNbreFiltres,
            Func<RegleBase> getObsolescenceAVerifier,Projet projet,bool isAutoriserPreviousRecord) : base(filtre, undoRedoManager, selecteur)
        {
            this.manager = manager;
            this.updateNbreFiltres = updateNbreFiltres;
            this.getObsolescenceAVerifier = getObsolescenceAVerifier;
            this.projet = projet;

            regleFiltre = new RegleFiltreVM(this, isAutoriserPreviousRecord);
            Regles.Add(RegleFiltreVM);


            regleChampObsoleteFiltre = new RegleFiltreUtiliseChampObsolete(this, undoRedoManager);
            RegleFiltreUtiliseChampObsolete.Verifier();
            Avertissements.Add(RegleFiltreUtiliseChampObsolete);

        }

        /// <summary>
        /// Header text used in undo-redo action labels: the model's first label, a space, then the
        /// value text cleaned as in Valeurs.
        /// </summary>
        private string GetLibelleEntete()
        {
            return this.ObjetBinded.GetLibelle1() + " " + this.ObjetBinded.EnteteValeur.Remplacer(
                       Traduction.rs_Vide,
                       Traduction.rs_Vide.Substring(1, Traduction.rs_Vide.Length - 2), //enlève les guillemets
                       StringComparison.OrdinalIgnoreCase);
        }

        #endregion


        /// <summary>
        /// Among this class's header properties, only Operateur reads IsNot.
        /// </summary>
        protected override void OnPropertyChangedIsNot()
        {
            OnPropertyChanged(nomOperateur);
        }

        /// <summary>
        /// Checks the errors first, then the warnings.
        /// </summary>
        public void VerifierReglesEtAvertissements()
        {
            RegleHelper.Verifier(Regles);
            RegleHelper.Verifier(Avertissements);
        }

        /// <summary>
        /// Returns the translated, single-line formula text.
        /// </summary>
        public override string NomDelivery
        {
            get
            {
                return this.TexteFormule;
            }
        }


        #region IElementObsolete

        /// <summary>
        /// The formula is rewritten before the fields are reassigned. For each destination field,
        /// the reference is replaced before its formula and name are updated, so the new field
        /// carries the substituted formula and the replaced field is left as it was.
        /// </summary>
        public void SetChampSubstitution(Champ champOrigine, Champ champDeSubstitution)
        {
            ObjetBinded.TexteFormuleTelbeZa.RemplacerChamp(champOrigine,champDeSubstitution);
            
            // The main field is swapped only when it is the replaced one; each destination field
            // is checked on its own.
            if (champOrigine == ObjetBinded.Champ)
                ObjetBinded.Champ = champDeSubstitution;

            if (champOrigine == ObjetBinded.ChampDest1)
            {
                ObjetBinded.ChampDest1 = champDeSubstitution;
                ObjetBinded.ChampDest1.TexteFormule.RemplacerChamp(champOrigine, champDeSubstitution);
                ObjetBinded.ChampDest1.Nom = champDeSubstitution.Nom;
            }
            if (champOrigine == ObjetBinded.ChampDest2)
            {
                ObjetBinded.ChampDest2 = champDeSubstitution;
                ObjetBinded.ChampDest2.TexteFormule.RemplacerChamp(champOrigine, champDeSubstitution);
                ObjetBinded.ChampDest2.Nom = champDeSubstitution.Nom;
            }

            // The header label and display value are recomputed from the reassigned fields before
            // change notifications go out.
            ObjetBinded.CalculerEnteteLibelle();
            ObjetBinded.CalculeValeurAffichage();

            MettreAJoutEntete();
        }

        /// <summary>
        /// Lazy: the delegate is called and Champ's rules are read only during enumeration, so
        /// Champ must be non-null by then for enumeration to get past the first rule.
        /// </summary>
        public virtual IEnumerable<RegleBase> ReglesPourObsolescences()
        {
            yield return getObsolescenceAVerifier();
            foreach (RegleBase regle in this.ObjetBinded.Champ.ReglesPourObsolescences()) yield return regle;
            yield break;
        }

        #endregion

        /// <summary>
        /// Callback used by the undo-redo action; the filter argument is not read, and the change
        /// is applied to this instance through the full IsActif setter.
        /// </summary>
        private void ApplyIsActif(FiltreVM filtre, bool value)
        {
            IsActif = value;
        }

        /// <summary>
        /// Applies through SetIsAfficher, so undo and redo raise the same single notification as a
        /// direct change.
        /// </summary>
        private void ApplyIsAfficher(FiltreVM filtre, bool value)
        {
            SetIsAfficher(value);
        }

    }

    #endregion

}
