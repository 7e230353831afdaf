using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// DialogContent de RemplacerChampObsolete
    /// </summary>
    public sealed class RemplacerChampObsoleteDC : ProprieteVueModeleDCBase
    {
        /// <summary>vrai si element obsolete est un Champ sinon c'est un element obsolete</summary>
        private readonly bool _IsChamp;

        /// <summary>L'element obsolete qui pourra etre remplace</summary>
        private readonly IElementObsoleteRemplacable _EltObsoleteRemplacable;
        /// <summary>Le champ obsolete (si is champ == true)</summary>
        private readonly Champ? _EltObsolete;
        /// <summary>Le champ de substitution initial pour undo</summary>
        private readonly Champ? _EltSubstitutionInitial;
        /// <summary>L'objet Obsolescence de l'element obsolete</summary>
        private readonly Obsolescence _Obsolescence;
        /// <summary>True si l'element obsolete a un champ de substitution</summary>
        private readonly bool _HasChampSubstitution;
        /// <summary>le nom de l'element obsolete actuel</summary>
        private readonly string _ElementObsolete;
        /// <summary>le nom du champ de substitution s'il existe</summary>
        private readonly string? _ChampRemplacement;
        /// <summary>la desciption de l'element obsolete</summary>
        private readonly string? _DescriptionElement;
        /// <summary>si l'obsolescence est en mode ReadOnly</summary>
        private readonly bool _IsReadOnly;
        /// <summary>definit si l'element obsolete a une desciption personnalisé </summary>
        private readonly bool _HasDescription;
        /// <summary>definit si l'element obsolete est un modele </summary>
        private readonly bool _IsModele;


        /// <param name="eltObsolete">Element Obsolete</param>
        /// <param name="eltObsoleteRemplacable">Element que l'on pourra remplacer</param>
        /// <param name="undoRedoManager">Gestionnaire Undo Redo</param>
        /// <param name="isReadOnly">si l'obsolescence est en readonly</param>
        public RemplacerChampObsoleteDC(IElementObsolete eltObsolete, IElementObsoleteRemplacable eltObsoleteRemplacable, UndoRedoManager undoRedoManager,  bool isReadOnly = false) : base(false, undoRedoManager, true)
        {
            // Data for the dialog that shows an obsolete field or model and records its
            // replacement for undo.
            _Obsolescence = eltObsolete.Obsolescence;
            _ElementObsolete = eltObsolete.Nom;
            _DescriptionElement = eltObsolete.Description;
            _IsReadOnly = isReadOnly;
            // Model is tested separately from Champ, so an element that is neither shows the model
            // texts while IsModele stays false.
            _IsModele = eltObsolete is Modele;

            //gestion du choix de la chaine de message description de l'element obsolete
            if (!string.IsNullOrEmpty(DescriptionElement))
                _HasDescription = true;

            // Only fields fill the replaceable element and substitution data; for a model they
            // stay null and false.
            if (eltObsolete is Champ champ)
            {
                _IsChamp = true;
                _EltObsoleteRemplacable = eltObsoleteRemplacable;
                _EltObsolete = champ;
                // The substitution field at opening time is kept so the change can be undone back
                // to it.
                _EltSubstitutionInitial = _Obsolescence.ChampSubstitution;

                // Both the object and its id must be set for a substitution to be reported.
                if ((_Obsolescence.ChampSubstitution is not null) && !string.IsNullOrEmpty(_Obsolescence.ChampSubstitutionId))
                {
                    _HasChampSubstitution = true; 
                    _ChampRemplacement = _Obsolescence.ChampSubstitution.Nom;
                }
            }
        }

        /// <summary>
        /// Message affiche dans l'interface (entete)
        /// </summary>
        public string InterfaceMessageWarning => string.Format(Traduction.rs_AttentionLe0SuivantEstObsolete, _IsChamp ? Traduction.rs_Champ.ToLower() : Traduction.rs_Modele.ToLower());

        /// <summary>
        /// Message affiche dans l'interface (infos cadre gauche)
        /// </summary>
        public string InterfaceInfosObsolescence
        {
            get
            {
                // The date line is only added when a date exists; a field reads "obsolete on",
                // while a model reads "will be unpublished on".
                string message = _Obsolescence.DateObsolescence.HasValue ? (_IsChamp ? Traduction.rs_ObsoleteLe : Traduction.rs_SeraDepublieLe)
                    + _Obsolescence.DateObsolescence.Value.ToShortDateString() + Environment.NewLine : string.Empty;
                message += Traduction.rs_ObsoletePar + _Obsolescence.CreePar;

                // Locked inherited items add the extension-publisher wording and a note that the
                // settings cannot be changed.
                if (_Obsolescence.Heritage.IsItemVerrouilled)
                {
                    message += " " + Traduction.rs_EditeurDeLExtension + " ";
                    message += Environment.NewLine + Traduction.rs_ObsolescenceDefinieParEditeurParametresNonModifiables;
                }
                return message;
            }
        }

        /// <summary>
        /// Element Obsolete = Champ Obsolete/ Modèle Obsolete 
        /// </summary>
        public string InterfaceTypeElementObsolete => string.Format(Traduction.rs_0Obsolete, _IsChamp ? Traduction.rs_Champ : Traduction.rs_Modele);

        /// <summary>
        /// Obsolete = Ce Champ est obsolete / Le Modele est obsolete
        /// </summary>
        public string InterfaceElementObsolete => (!_IsChamp) ? Traduction.rs_ModeleObsolete : Traduction.rs_CeChampEstObsolete;

        /// <summary>
        /// Titre de la partie description de l'element obsolete
        /// </summary>
        public string InterfaceDescriptionElementObsolete => string.Format(Traduction.rs_DescriptionDu0, _IsChamp ? Traduction.rs_Champ.ToLower() : Traduction.rs_Modele.ToLower());

        /// <summary>
        /// si l'obsolescence de l'element actif est en mode ReadOnly
        /// </summary>
        public bool IsReadOnly => _IsReadOnly;

        /// <summary>
        /// nom de l'element obsolete
        /// </summary>
        public string ElementObsolete => _ElementObsolete;

        /// <summary>
        /// nom du champ de remplacement
        /// </summary>
        public string? ChampRemplacement => _ChampRemplacement;

        /// <summary>
        /// description de l'element obsolete
        /// </summary>
        public string? DescriptionElement => _DescriptionElement;

        /// <summary>
        /// si l'element obsolete possede une instance de champ de remplacement
        /// </summary>
        public bool HasChampDeRemplacement => _HasChampSubstitution;

        /// <summary>
        /// si l'element obsolete possede une description
        /// </summary>
        public bool HasDescription => _HasDescription;

        /// <summary>
        /// si l'element obsolete est un Modèle (et non un Champ)
        /// </summary>
        public bool IsModele => _IsModele;

        /// <summary>
        /// This dialog only edits an existing obsolescence, so a creation request is an internal
        /// error.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourCreation()
        {
            throw new MyCore.FW.Classe.InterneException("Appelle une méthode de création pour un remplacement d'élement obsolète.");
        }

        /// <summary>
        /// For a model the field arguments are null, since only fields fill them in the
        /// constructor.
        /// </summary>
        public override UndoRedoBase CreerUndoRedoPourModification() => new ObsoleteChampReplaceAction(_EltObsoleteRemplacable, _EltObsolete, _EltSubstitutionInitial);

    }
}
