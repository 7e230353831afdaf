/*
 * Wraps an ItemModificationParLot record for data binding: its properties read and write the
 * record and raise change notifications, including for the combined source path built from the
 * source, server name, folder and model. Only the check state is held in the view model itself;
 * each change to it also fires CheckedChanged so an owner can react.
 */
#pragma warning disable 169
#pragma warning disable 414
#pragma warning disable 219
#pragma warning disable 1591


namespace App.Views
{
    using System;
    using System.Linq.Expressions;
    using MyBuilder.BI.BI.Helper;
    using MyCore.FW.Helper;
    using MyKernel.RUI.VueModele;
    using MyBuilder.BI.BI.Classe;

    /// <summary>
    /// Vue modele pour les donnees a traiter en masse
    /// </summary>
    internal sealed class ItemModificationVM : VueModeleBase<ItemModificationParLot>
    {
        #region Variables

        /// <summary>
        /// Property names for change notifications, computed once per type from lambda expressions
        /// rather than typed as strings.
        /// </summary>
        private static readonly string NomProprieteDossier = ReflexionHelper<ItemModificationVM>.GetNomMembreAvecAjout(o => o.Dossier);
        private static readonly string NomProprieteModele = ReflexionHelper<ItemModificationVM>.GetNomMembreAvecAjout(o => o.Modele);
        private static readonly string NomProprieteNomSource = ReflexionHelper<ItemModificationVM>.GetNomMembreAvecAjout(o => o.SourceDossierModeleAffiched);
        private static readonly string NomProprieteIsChecked = ReflexionHelper<ItemModificationVM>.GetNomMembreAvecAjout(o => o.IsChecked);
        private static readonly string NomProprieteCellule = ReflexionHelper<ItemModificationVM>.GetNomMembreAvecAjout(o => o.Cellule);

        private bool isChecked;

        #endregion

        #region Constructeur

        internal ItemModificationVM(ItemModificationParLot objetBinded)
            : base(objetBinded) { }

        #endregion

        #region Propriétés

        public string NomSourceComplet
        {
            get
            {
                // With neither folder nor model set, the bare source is shown; otherwise the
                // server name is appended in upper case, e.g. source "S" and server "srv" give
                // "S<SRV>".
                if (string.IsNullOrEmpty(Dossier) && string.IsNullOrEmpty(Modele))
                {
                    return ObjetBinded.Source;
                }
                return ObjetBinded.Source + "<" + ObjetBinded.NomServeur.ToUpper() + ">";
            }
        }

        public string Dossier
        {
            get => ObjetBinded.Dossier;
            set
            {
                ObjetBinded.Dossier = value;
                OnPropertyChanged(NomProprieteDossier);
                // The folder is part of SourceDossierModeleAffiched, so bindings on the combined
                // path are refreshed too.
                OnPropertyChanged(NomProprieteNomSource);
            }
        }

        public string Modele
        {
            get => ObjetBinded.NomModele;
            set
            {
                ObjetBinded.NomModele = value;
                OnPropertyChanged(NomProprieteModele);
                OnPropertyChanged(NomProprieteNomSource);
            }
        }

        public string SourceDossierModeleAffiched
        {
            get
            {
                if (string.IsNullOrEmpty(Dossier) && string.IsNullOrEmpty(Modele))
                {
                    return ObjetBinded.Source;
                }
                // Example: source "S", server "srv", folder "D" and empty model give "S<SRV>/D/",
                // keeping both separators.
                return NomSourceComplet + '/' + Dossier + '/' + Modele;
            }
        }

        public bool IsChecked
        {
            get => isChecked;

            set
            {
                // Every assignment, even of the same value, raises the notification and
                // CheckedChanged.
                isChecked = value;
                OnPropertyChanged(NomProprieteIsChecked);
                CheckedChanged?.Invoke(this, new EventArgs());
            }
        }

        public MyTableur.FW.FW.Interface.IMyRange Cellule
        {
            get => ObjetBinded.Cellule;
            set
            {
                ObjetBinded.Cellule = value;
                OnPropertyChanged(NomProprieteCellule);
            }
        }

        #endregion

        internal EventHandler CheckedChanged;

        internal void SetSource(string connexion)
        {
            ObjetBinded.Source = connexion;
            // The source feeds the displayed path, so only that combined property is refreshed.
            OnPropertyChanged(NomProprieteNomSource);
        }

        public void SetServerName(string serveur)
        {
            ObjetBinded.NomServeur = serveur;
            OnPropertyChanged(NomProprieteNomSource);
        }
    }
}
