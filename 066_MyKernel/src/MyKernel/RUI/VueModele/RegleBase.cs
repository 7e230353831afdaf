using GalroVik.FW.Diagnostics;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Classe de base pour les règle utilisées par la base de données
    /// </summary>
    public abstract class RegleBase : VueModeleBase
    {
        /// <summary>
        /// Methode virtuelle ou l'on implementera la logique de verification de la regle
        /// </summary>
        protected abstract void InternalVerifier();

        /// <summary>
        /// Starts true, so a rule counts as respected until its first check says otherwise.
        /// </summary>
        private bool _IsRespected = true;
        /// <summary>
        /// Indique si la règle est respectée
        /// </summary>
        public bool IsRespected
        {
            get { return _IsRespected; }
            protected set
            {
                // Raises the notification only on a real change, which avoids rebinding when a
                // rule is re-checked with the same outcome.
                if (_IsRespected == value)
                    return;
                _IsRespected = value;
                OnPropertyChanged(_IsRespectedName);
            }
        }

        /// <summary>
        /// Names a rule so that it can be found again in a list of rules.
        /// </summary>
        public string RegleID { get; init; }

        private EnumRegleIcone _RegleIcone;
        /// <summary>
        /// Icone de la règle
        /// </summary>
        public EnumRegleIcone RegleIcone
        {
            get
            {
                return _RegleIcone;
            }
            // Unlike the other setters, this one always notifies, even when the value is the same.
            set
            {
                _RegleIcone = value;
                OnPropertyChanged(_RegleIconeName);
            }
        }

        private string? _Description;
        /// <summary>
        /// Message d'erreur de la règle
        /// </summary>
        public string? Description
        {
            get { return _Description; }
            protected set
            {
                // Null and empty count as equal, so switching between them raises no notification.
                if (string.IsNullOrEmpty(_Description) && string.IsNullOrEmpty(value))
                    return;
                if (_Description == value)
                    return;
                _Description = value;
                OnPropertyChanged(DescriptionName);
            }
        }

        private string? _Detail;
        /// <summary>
        /// Détails du message d'erreur
        /// </summary>
        public string? Detail
        {
            get { return _Detail; }
            protected set
            {
                // Detail never raises a change notification; the view only sees it when it reads
                // the value again, for example in the dialog.
                if (string.IsNullOrEmpty(_Detail) && string.IsNullOrEmpty(value))
                    return;
                _Detail = value!;
            }
        }

        /// <summary>
        /// Commande pour afficher le message d'erreur dans une boîte de dialogue standard
        /// </summary>
        public ICommand? AfficherMessageCommand => _AfficherMessageCommand ??= new DelegateCommand(AfficherMessageExecute);
        private ICommand? _AfficherMessageCommand;

        /// <summary>
        /// Affiche le message d'erreur dans une boite de dialogue standard
        /// </summary>
        protected virtual void AfficherMessageExecute()
        {
            GalroVik.FW.Classe.Prompt.ShowMessage(Description, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.Ok,
                Traduction.rs_Description, Detail);
        }

        /// <summary>
        /// Verifie que la regle est toujours respectee
        /// </summary>
        public void Verifier()
        {
            // The timer is stopped in finally so it is closed even when the check throws.
            ChronometreManager.Lancer(this, nameof(Verifier));
            try
            {
                InternalVerifier();
            }
            finally
            {
                ChronometreManager.Arreter(this, nameof(Verifier));
            }
        }

        /// <summary>
        /// La verification est executée de maniere asynchrone
        /// </summary>
        public void VerifierAsync()
        {
            // Runs on a thread-pool thread, so InternalVerifier and the property notifications it
            // raises are off the UI thread; any exception is lost in the unobserved task.
            Task.Run(Verifier);
        }

        /// <summary>
        /// Nom de la proprieté <see cref="IsRespected"/>
        /// </summary>
        private static readonly string _IsRespectedName = MyCore.FW.Helper.ReflexionHelper<RegleBase>.GetNomMembreAvecAjout(s => s.IsRespected);
        /// <summary>
        /// Nom de la proprieté <see cref="RegleIcone"/>
        /// </summary>
        private static readonly string _RegleIconeName = MyCore.FW.Helper.ReflexionHelper<RegleBase>.GetNomMembreAvecAjout(s => s.RegleIcone);
        /// <summary>
        /// Nom de la proprieté <see cref="Description"/>
        /// </summary>
        private static readonly string DescriptionName = MyCore.FW.Helper.ReflexionHelper<RegleBase>.GetNomMembreAvecAjout(s => s.Description);
    }
}
