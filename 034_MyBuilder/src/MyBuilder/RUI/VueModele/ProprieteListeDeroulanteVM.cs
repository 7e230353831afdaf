/*
 * Presents the entry-message and error-message texts and titles stored in the bound object's
 * ProprieteListe to a view, along with a "length / limit" counter for each. Every setter writes
 * straight through to ProprieteListe, re-runs one of two rule objects, and raises change
 * notifications for both the text and its counter, so the counter refreshes with it. The two rules
 * are built and added to the owning ReportVM's Regles collection at construction, which makes them
 * part of that view model's rule set. The notification names they raise are resolved once in the
 * static constructor.
 */
using MyBuilder.BI.BI.Classe;

using MyCore.FW.Helper;

using MyKernel.RUI.VueModele;

using Linq = System.Linq.Expressions;
using System.Runtime.CompilerServices;
using MyBuilder.RUI.VueModele.Regles;

namespace MyBuilder.RUI.VueModele
{
    public sealed class ProprieteListeDeroulanteVM : VueModeleBase<ReportExecutableBase>
    {
        #region Variables static

        /// <summary>
        /// Change-notification names for each text property and its counter. The static constructor
        /// fills them once, and all instances share them.
        /// </summary>
        private static readonly string titreMessageSaisieProp;
        private static readonly string titreMessageSaisieCaracteresRestantsProp;
        private static readonly string messageSaisieProp;
        private static readonly string messageSaisieCaracteresRestantsProp;
        private static readonly string titreMessageErreurProp;
        private static readonly string titreMessageErreurCaracteresRestantsProp;
        private static readonly string messageErreurProp;
        private static readonly string messageErreurCaracteresRestantsProp;

        #endregion Variables static

        #region Variables

        /// <summary>
        /// The title and text of the entry message share this rule, and the two error-message
        /// properties share the other one.
        /// </summary>
        private readonly RegleMessageListeDeroulanteValide _messageSaisieValidator;
        private readonly RegleMessageListeDeroulanteValide _messageErreurValidator;

        #endregion Variables

        #region Constructeurs

        internal ProprieteListeDeroulanteVM(ReportExecutableBase ajout, ReportVM reportVM) : base(ajout)
        {
            // Both rules receive this instance. The flag is true for the entry-message rule and
            // false for the error-message rule. Both must exist before the Add calls below, which
            // read them through the validator properties.
            _messageSaisieValidator = new(this, true);
            _messageErreurValidator = new(this, false);
            reportVM.Regles.Add(MessageSaisieValide);
            reportVM.Regles.Add(MessageErreurValide);
        }

        /// <summary>
        /// Runs before any instance is used, so every setter finds its notification names already
        /// set.
        /// </summary>
        static ProprieteListeDeroulanteVM()
        {
            // Each name comes from a lambda over the property rather than from a literal, so
            // renaming a property keeps the raised name in step.
            titreMessageSaisieProp = ReflexionHelper<ProprieteListeDeroulanteVM>.GetNomMembreAvecAjout<string>(vm => vm.TitreMessageSaisie);
            titreMessageSaisieCaracteresRestantsProp = ReflexionHelper<ProprieteListeDeroulanteVM>.GetNomMembreAvecAjout<string>(vm => vm.TitreMessageSaisieCaracteresRestants);
            messageSaisieProp = ReflexionHelper<ProprieteListeDeroulanteVM>.GetNomMembreAvecAjout<string>(vm => vm.MessageSaisie);
            messageSaisieCaracteresRestantsProp = ReflexionHelper<ProprieteListeDeroulanteVM>.GetNomMembreAvecAjout<string>(vm => vm.MessageSaisieCaracteresRestants);
            titreMessageErreurProp = ReflexionHelper<ProprieteListeDeroulanteVM>.GetNomMembreAvecAjout<string>(vm => vm.TitreMessageErreur);
            titreMessageErreurCaracteresRestantsProp = ReflexionHelper<ProprieteListeDeroulanteVM>.GetNomMembreAvecAjout<string>(vm => vm.TitreMessageErreurCaracteresRestants);
            messageErreurProp = ReflexionHelper<ProprieteListeDeroulanteVM>.GetNomMembreAvecAjout<string>(vm => vm.MessageErreur);
            messageErreurCaracteresRestantsProp = ReflexionHelper<ProprieteListeDeroulanteVM>.GetNomMembreAvecAjout<string>(vm => vm.MessageErreurCaracteresRestants);
        }

        #endregion Constructeurs

        #region Properties

        public string TitreMessageSaisie
        {
            get => ObjetBinded.ProprieteListe.TitreMessageSaisie;
            // Writes to the model first so that the rule checks the new text, then notifies the
            // text and its counter. Dropping the second notification would leave the counter
            // stale.
            set
            {
                ObjetBinded.ProprieteListe.TitreMessageSaisie = value;
                MessageSaisieValide.Verifier();
                OnPropertyChanged(titreMessageSaisieProp);
                OnPropertyChanged(titreMessageSaisieCaracteresRestantsProp);
            }
        }

        public int TitreMessageSaisieMaxLength => 32;

        /// <summary>
        /// Reading Length requires the title to be non-null. For example, a 5-character title gives
        /// "5 / 32".
        /// </summary>
        public string TitreMessageSaisieCaracteresRestants => string.Format($"{TitreMessageSaisie.Length} / {TitreMessageSaisieMaxLength}");

        public string MessageSaisie
        {
            get => ObjetBinded.ProprieteListe.MessageSaisie;
            set
            {
                ObjetBinded.ProprieteListe.MessageSaisie = value;
                MessageSaisieValide.Verifier();
                OnPropertyChanged(messageSaisieProp);
                OnPropertyChanged(messageSaisieCaracteresRestantsProp);
            }
        }

        /// <summary>
        /// In this class, the 225 limit appears only in the counter text.
        /// </summary>
        public int MessageSaisieMaxLength => 225;

        public string MessageSaisieCaracteresRestants => string.Format($"{MessageSaisie.Length} / {MessageSaisieMaxLength}");

        /// <summary>
        /// Follows the same write, check and notify sequence as the entry-message setters, but
        /// against the error-message rule.
        /// </summary>
        public string TitreMessageErreur
        {
            get => ObjetBinded.ProprieteListe.TitreMessageErreur;
            set
            {
                ObjetBinded.ProprieteListe.TitreMessageErreur = value;
                MessageErreurValide.Verifier();
                OnPropertyChanged(titreMessageErreurProp);
                OnPropertyChanged(titreMessageErreurCaracteresRestantsProp);
            }
        }

        public int TitreMessageErreurMaxLength => 32;

        public string TitreMessageErreurCaracteresRestants => string.Format($"{TitreMessageErreur.Length} / {TitreMessageErreurMaxLength}");

        public string MessageErreur
        {
            get => ObjetBinded.ProprieteListe.MessageErreur;
            set
            {
                ObjetBinded.ProprieteListe.MessageErreur = value;
                MessageErreurValide.Verifier();
                OnPropertyChanged(messageErreurProp);
                OnPropertyChanged(messageErreurCaracteresRestantsProp);
            }
        }

        public int MessageErreurMaxLength => 225;

        public string MessageErreurCaracteresRestants => string.Format($"{MessageErreur.Length} / {MessageErreurMaxLength}");

        #endregion Properties

        #region Validator

        /// <summary>
        /// Lets a view bind to the rule's state. This is the same instance that the constructor
        /// registers with the ReportVM.
        /// </summary>
        public RegleMessageListeDeroulanteValide MessageSaisieValide => _messageSaisieValidator;

        public RegleMessageListeDeroulanteValide MessageErreurValide => _messageErreurValidator;

        #endregion Validator
    }
}
