/*
 * Wraps an EmailInformation for editing, with undo/redo for the recipient and for the flag that
 * switches to a default email. When built as an error email, it creates two validation rules,
 * checks them at once and sets TypeVariables to EmailMessengerMailErreur. While that error email
 * has IsUtiliserEmailParDefaut set, the subject, body and recipient getters return the values of
 * the default email instead of the bound object's own values. Every change to the flag goes
 * through RefreshValidation, which re-notifies those three displayed values and reruns both rules.
 */
using System.Linq.Expressions;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele
{
    public sealed class EmailInformationVM : EmailBaseVM<EmailInformation>, IValidatable, IUndoRedoEnabled
    {
        /// <summary>
        /// Fixed for the object's lifetime. It decides whether the default-email substitution
        /// applies and whether the two rules exist; when false, both rules stay null.
        /// </summary>
        private readonly bool _IsErreur;
        private readonly EmailInformation _EmailParDefaut;
        private static readonly string _IsUtiliserEmailParDefautName = ReflexionHelper<EmailInformationVM>.GetNomMembreAvecAjout(pVm => pVm.IsUtiliserEmailParDefaut);
        private static readonly string _IsUtiliserEmailParDefautUndoRedoName = ReflexionHelper<EmailInformationVM>.GetNomMembreAvecAjout(pVm => pVm.IsUtiliserEmailParDefautUndoRedo);
        private static readonly string _EmailDestinataireUndoRedoName = ReflexionHelper<EmailInformationVM>.GetNomMembreAvecAjout(pVm => pVm.EmailDestinataireUndoRedo);
        private readonly RegleEmailsMultiplesValides _RegleEmailDestinataire;
        private readonly RegleEmailErreurParDefaut _RegleEmailErreurParDefaut;

        public EmailInformationVM(EmailInformation email, EnumTypeVariables typeVariables, bool isErreur, EmailInformation emailParDefaut, UndoRedo.UndoRedoManager undoRedoManager) : base(email, typeVariables, undoRedoManager)
        {
            _IsErreur = isErreur;
            _EmailParDefaut = emailParDefaut;

            // The rules exist only for the error email, which is why later calls reach them
            // through ?. and not directly.
            if (isErreur)
            {
                // The rule reads the displayed value through EmailDestinataireUndoRedo, so while
                // the default email is used it validates the default recipient. The bound object
                // decides whether several addresses are allowed.
                _RegleEmailDestinataire = new RegleEmailsMultiplesValides(() => EmailDestinataireUndoRedo, () => ObjetBinded.IsEmailDestinataireMultipleAutorise);
                RegleEmailDestinataire.Verifier();

                _RegleEmailErreurParDefaut = new RegleEmailErreurParDefaut(this);
                RegleEmailErreurParDefaut.Verifier();

                TypeVariables = EnumTypeVariables.EmailMessengerMailErreur;
            }
        }

        public bool IsUtiliserEmailParDefaut
        {
            get => ObjetBinded.IsUtiliserEmailParDefaut;
            set
            {
                ObjetBinded.IsUtiliserEmailParDefaut = value;
                OnPropertyChanged(_IsUtiliserEmailParDefautUndoRedoName);
                OnPropertyChanged(_IsUtiliserEmailParDefautName);

                // The displayed subject, body and recipient change source with this flag, so they
                // must be re-notified and revalidated.
                RefreshValidation();
            }
        }

        public bool IsUtiliserEmailParDefautUndoRedo
        {
            get => IsUtiliserEmailParDefaut;

            set
            {
                // The ChangerPropriete holds the old and new values and a setter lambda that goes
                // through IsUtiliserEmailParDefaut. Replaying it therefore raises the same
                // notifications and revalidation. It is handed to the manager through AjouterEtDo.
                ChangerPropriete<EmailInformationVM, bool> vUndoRedo = new ChangerPropriete<EmailInformationVM, bool>(this, (pVm, pIsEditer) => pVm.IsUtiliserEmailParDefaut = pIsEditer, IsUtiliserEmailParDefaut, value,
                    Traduction.rs_ModifierEnvoiEmailErreur, true);

                _UndoRedoManager.AjouterEtDo(vUndoRedo);
            }
        }

        private string GetEmailDestinataireUndoRedo()
        {
            return ObjetBinded.Destinataire;
        }

        private void SetEmailDestinataireUndoRedo(string pValue)
        {
            ObjetBinded.Destinataire = pValue;
            // The rule is null when this is not an error email.
            RegleEmailDestinataire?.Verifier();
            OnPropertyChanged(_EmailDestinataireUndoRedoName);
            IsModified = true;
        }

        public string EmailDestinataireUndoRedo
        {
            get
            {
                if (_IsErreur && IsUtiliserEmailParDefaut)
                {
                    return _EmailParDefaut.Destinataire;
                }

                return GetEmailDestinataireUndoRedo();
            }

            set
            {
                // The old value kept for undo comes from GetEmailDestinataireUndoRedo, the
                // object's own Destinataire, and not from the getter. Undoing while the default
                // email is shown therefore restores the stored address, not the default one.
                ChangerPropriete<EmailInformationVM, string> vUndoRedo = new ChangerPropriete<EmailInformationVM, string>(this, (pVm, pIsEditer) => pVm
                            .SetEmailDestinataireUndoRedo(pIsEditer), GetEmailDestinataireUndoRedo(), value, Traduction.rs_ModifierAdresseDestinataireEmailErreur,
                    true);

                _UndoRedoManager.AjouterEtDo(vUndoRedo);
            }
        }

        public RegleEmailsMultiplesValides RegleEmailDestinataire => _RegleEmailDestinataire;

        public RegleEmailErreurParDefaut RegleEmailErreurParDefaut => _RegleEmailErreurParDefaut;

        protected override string Objet
        {
            get
            {
                // Same substitution as the recipient: an error email that uses the default shows
                // the default subject. Corps below does the same for the body.
                if (_IsErreur && IsUtiliserEmailParDefaut)
                {
                    return _EmailParDefaut.Objet;
                }

                return base.Objet;
            }
        }

        protected override string Corps
        {
            get
            {
                if (_IsErreur && IsUtiliserEmailParDefaut)
                {
                    return _EmailParDefaut.Corps;
                }

                return base.Corps;

            }
        }

        /// <summary>
        /// Called after the default-email flag changes. The three bound display properties are
        /// re-notified because their source may have switched, then both rules, when present, run
        /// again.
        /// </summary>
        internal void RefreshValidation()
        {
            OnPropertyChanged(_ObjetUndoRedoName);
            OnPropertyChanged(_CorpsUndoRedoName);
            OnPropertyChanged(_EmailDestinataireUndoRedoName);
            RegleEmailDestinataire?.Verifier();
            RegleEmailErreurParDefaut?.Verifier();
        }
    }
}
