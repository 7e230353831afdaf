using System;

namespace App.Views {
    /// <summary>
    /// Paramètre d'une connexion
    /// </summary>
    internal sealed class ConnectionParameterViewModel : GalroVik.RUI.VueModele.VueModeleBase {
        #region VariablesMembres

        /// <summary>
        /// Variable membre pour la propriété Connexion
        /// </summary>
        private readonly MyDatabase.Interface.MyEnum.EnumConnexion connexion;

        /// <summary>
        /// Variable membre pour la propriété Cle
        /// </summary>
        private readonly string? cle;

        /// <summary>
        /// Nom de la propriété Valeur
        /// </summary>
        private static readonly string valeurPropertyName;

        #endregion

        #region VariablesMembres

        /// <summary>
        /// Délégué pour l'évènement PropertyChanged de la propriété Valeur
        /// </summary>
        private EventHandler? valeurChanged;

        #endregion

        #region Constructeur

        /// <summary>
        /// Constructeur static
        /// </summary>
        static ConnectionParameterViewModel() {
            valeurPropertyName = MyCore.FW.Helper.ReflexionHelper<ConnectionParameterViewModel>.GetNomMembreAvecAjout<string?>(e_0 => e_0.Valeur);
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="e">Connexion</param>
        /// <param name="n">Cle</param>
        /// <param name="y">Valeur</param>
        internal ConnectionParameterViewModel(MyDatabase.Interface.MyEnum.EnumConnexion e, string n, string? y) : base() {
            connexion = e;
            cle = n;
            valeur = y;
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Récupérer Connexion
        /// </summary>
        internal MyDatabase.Interface.MyEnum.EnumConnexion GetConnexionType() {
            return connexion;
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Récupérer Cle
        /// </summary>
        public string? Cle {
            get { return cle; }
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Variable membre pour la propriété Valeur
        /// </summary>
        private string? valeur;

        /// <summary>
        /// Récupérer ou définir Valeur
        /// </summary>
        public string? Valeur {
            get { return valeur; }
            set {
                valeur = value;
                base.OnPropertyChanged(valeurPropertyName);
                NotifyValueChanged();
            }
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Indique si le paramètre est désactivé
        /// </summary>
        public bool IsDisabled {
            // Only the editable key of a REST connection is enabled; every other key of a REST
            // connection, and every key of any other connection type, is disabled.
            get { return GetConnexionType() != MyDatabase.Interface.MyEnum.EnumConnexion.REST || !(Cle == "{ConnectionParameter_KeyEditable}"); }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Ajouter le gestionnaire d'évènement pour l'évenement PropertyChanged de la propriété Valeur
        /// </summary>
        /// <param name="e">Délégué</param>
        public void AddValueChanged(EventHandler? e) {
            // Lock-free add: retries until no other thread swapped the delegate between the read
            // and the CompareExchange.
            EventHandler? n = valeurChanged;
            EventHandler? y;
            do {
                y = n;
                EventHandler? by = (EventHandler?) Delegate.Combine(y, e);
                n = System.Threading.Interlocked.CompareExchange(ref valeurChanged, by, y);
            } while ((object?) n != y);
        }

        /// <summary>
        /// Enlever le gestionnaire d'évènement pour l'évenement PropertyChanged de la propriété Valeur
        /// </summary>
        /// <param name="e">Délégué</param>
        public void RemoveValueChanged(EventHandler? e) {
            // Same lock-free retry as AddValueChanged, using Delegate.Remove; removing a handler
            // that is not registered leaves the list unchanged.
            EventHandler? n = valeurChanged;
            EventHandler? y;
            do {
                y = n;
                EventHandler? by = (EventHandler?) Delegate.Remove(y, e);
                n = System.Threading.Interlocked.CompareExchange(ref valeurChanged, by, y);
            } while ((object?) n != y);
        }

        /// <summary>
        /// Notifier le chagement de valeur
        /// </summary>
        private void NotifyValueChanged() {
            // Handlers receive null event args, so they must not read them.
            valeurChanged?.Invoke(this, null!);
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Récupérer NomDelivery
        /// </summary>
        public string NomDelivery {
            // Key with any "SSL_" text removed, ignoring case, prefixed by the value-type token so
            // SSL and non-SSL keys map to the same name.
            get { return GetTypeValeur() + MyCore.FW.Helper.StringHelper.Remplacer(Cle, "SSL_", string.Empty, StringComparison.OrdinalIgnoreCase); }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Récupérer le type de valeur
        /// </summary>
        /// <returns></returns>
        private string GetTypeValeur() {
            // Checks run in order and the first match wins, so a key matching several helpers gets
            // the earliest branch's token.
            string v_return = string.Empty;
            if (MyDatabase.Interface.Helper.ParametreBaseDeDonneeHelper.IsParametreBooleen(Cle, GetConnexionType())) {
                v_return = "{13399f62d23b4058987fb28b319acfd0_f7adaafeb80d4f6ea46948451f4366e9}";
            } else if (MyDatabase.Interface.Helper.ParametreBaseDeDonneeHelper.IsParametrePassword(Cle)) {
                v_return = "{13399f62d23b4058987fb28b319acfd0_97d7ca2a3517407297ee02eacd0e367e}";
            } else if (MyDatabase.Interface.Helper.ParametreBaseDeDonneeHelper.IsParametreFileOpen(Cle, GetConnexionType())) {
                v_return = "{13399f62d23b4058987fb28b319acfd0_6621fcdecc2e42f0aada4b329895ffb1}";
            } else if (MyDatabase.Interface.Helper.ParametreBaseDeDonneeHelper.IsParametreODBCDatasource(Cle, GetConnexionType())) {
                v_return = "{13399f62d23b4058987fb28b319acfd0_6621fcdecc2e42f0aada4b329895ffb1}";
            } else if (MyDatabase.Interface.Helper.ParametreBaseDeDonneeHelper.IsParametreHostname(Cle, GetConnexionType())) {
                v_return = "{13399f62d23b4058987fb28b319acfd0_f7adaafeb80d4f6ea46948451f4366e9}";
            } else {
                v_return = "{13399f62d23b4058987fb28b319acfd0_6621fcdecc2e42f0aada4b329895ffb1}";
            }
            return v_return;
        }

        #endregion

        #region Proprietes

        /// <summary>
        /// Variable membre pour la propriété SelectFileCommand
        /// </summary>
        private System.Windows.Input.ICommand? selectFileCommand;

        /// <summary>
        /// Récupérer SelectFileCommand
        /// </summary>
        public System.Windows.Input.ICommand SelectFileCommand {
            // Created lazily on first read and then reused, so bindings always see the same
            // command instance.
            get { return selectFileCommand ?? (selectFileCommand = new GalroVik.RUI.VueModele.DelegateCommand(SelectFile))!; }
        }

        #endregion

        #region Methodes

        /// <summary>
        /// Selectionner un fichier pour le parametre courant
        /// </summary>
        private void SelectFile() {
            string filtre = string.Empty;
            string nom_filtre = string.Empty;
            // Only Firebird and Interbase get a file filter; other connection types open the
            // dialog with empty filter strings.
            switch (GetConnexionType()) {
                case MyDatabase.Interface.MyEnum.EnumConnexion.Firebird:
                    filtre = "Firebird (*.fdb,*.gdb)|*.fdb;*.gdb;";
                    nom_filtre = MyTranslation.FW.Traduction.rs_FiltreBaseFirebird;
                    break;
                case MyDatabase.Interface.MyEnum.EnumConnexion.Interbase:
                    filtre = "Interbase (*.gdb)|*.gdb";
                    nom_filtre = MyTranslation.FW.Traduction.rs_FiltreBaseInterbase;
                    break;
            }
            string nom_fichier;
            if (GalroVik.FW.Classe.Prompt.ShowOpenFileDialog(MyTranslation.FW.Traduction.rs_Fichier, filtre, nom_filtre, true, out nom_fichier) == GalroVik.FW.MyEnum.EnumDialogResult.Ok) {
                // Valeur is changed only on Ok, which also raises the change notifications; a
                // cancelled dialog leaves it as it was.
                Valeur = nom_fichier;
            }
        }

        #endregion
    }
}
