/*
 * View model for sorting one report field. It holds an ascending flag and a collection of
 * candidate value lists, one of which is selected. The constructor copies the flag from an
 * ItemTriIndicateur and starts with one candidate: the stored values, or a single translated "all"
 * entry when none are stored. InitValeurs then replaces the candidates and reselects the one
 * equal, element by element, to the stored values, falling back to the first candidate.
 * Change-notification names are computed once in the static constructor from property lambdas.
 */
namespace App.Views
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using MyBuilder.BI.BI.Classe;
    using MyBuilder.RUI.VueModele;
    using MyCore.FW.Helper;
    using GalroVik.RUI.VueModele.Interface;
    using MyKernel.RUI.VueModele;
    using MyTranslation.FW;

    internal class SortIndicatorVM : SelectedBaseVM
    {
        private static readonly string IsTriCroissantName;

        private static readonly string ValeursName;

        private static readonly string SelectedValeurName;

        private readonly ItemTriIndicateur _itemTriIndicateur;

        private readonly ChampReportVM _indicateur;

        static SortIndicatorVM()
        {
            Expression<Func<SortIndicatorVM, bool>> eprIsTriCroissant = _ => _.IsTriCroissant;
            IsTriCroissantName = ReflexionHelper<SortIndicatorVM>.GetNomMembreAvecAjout(eprIsTriCroissant);

            Expression<Func<SortIndicatorVM, ObservableCollection<List<string>>>> eprValeurs = _ => _.Valeurs;
            ValeursName = ReflexionHelper<SortIndicatorVM>.GetNomMembreAvecAjout(eprValeurs);

            Expression<Func<SortIndicatorVM, List<string>>> eprSelectedValeur = _ => _.SelectedValeur;
            SelectedValeurName = ReflexionHelper<SortIndicatorVM>.GetNomMembreAvecAjout(eprSelectedValeur);
        }

        public SortIndicatorVM(ItemTriIndicateur itemTriIndicateur, ChampReportVM champ, ISelecteur selecteur) 
            : base(selecteur)
        {
            this._itemTriIndicateur = itemTriIndicateur;
            this._indicateur = champ;
            this.IsTriCroissant = this._itemTriIndicateur.IsTriCroissant;

            var valeurs = this._itemTriIndicateur.Valeurs.Any() ? this._itemTriIndicateur.Valeurs : new List<string> {Traduction.rs_Tout };
            // The collection starts holding exactly the list assigned as SelectedValeur, so the
            // selection is a member of Valeurs.
            this.Valeurs = new ObservableCollection<List<string>>(new[] { valeurs});
            this.SelectedValeur = valeurs;
        }

        public ChampReportVM Indicateur => this._indicateur;

        public string DisplayName => this.Indicateur.Nom;

        private bool _isTriCroissant;
        public bool IsTriCroissant
        {
            get
            {
                return this._isTriCroissant;
            }

            set
            {
                this._isTriCroissant = value;
                // Notifies on every assignment, even when the value is unchanged.
                this.OnPropertyChanged(IsTriCroissantName);
            }
        }

        private ObservableCollection<List<string>> _valeurs;
        public ObservableCollection<List<string>> Valeurs
        {
            get
            {
                return this._valeurs;
            }

            private set
            {
                this._valeurs = value;
                this.OnPropertyChanged(ValeursName);
            }
        }

        private List<string> _selectedValeur;
        public List<string> SelectedValeur
        {
            get
            {
                return this._selectedValeur;
            }

            set
            {
                this._selectedValeur = value;
                this.OnPropertyChanged(SelectedValeurName);
            }
        }

        public void InitValeurs(List<List<string>> valeurs)
        {
            // The collection instance is kept and refilled, so bindings on Valeurs stay attached.
            this.Valeurs.Clear();
            this.Valeurs.AddRange(valeurs);

            // With no stored values, no match is searched and the fallback below applies.
            if (this._itemTriIndicateur.Valeurs != null && this._itemTriIndicateur.Valeurs.Any())
            {
                SelectedValeur = this.Valeurs.FirstOrDefault(_ => IsSelectedItem(_));
            }

            // List<string> does not override Equals, so Contains compares references; the list
            // chosen by the constructor is no longer a member after the refill and is replaced.
            // valeurs[0] throws if the new list is empty.
            if (SelectedValeur == null || !this.Valeurs.Contains(SelectedValeur))
            {
                SelectedValeur = valeurs[0];
            }
        }

        private bool IsSelectedItem(List<string> _)
        {
            // Ordered, ordinal comparison: ["a","b"] matches stored ["a","b"] but not ["b","a"],
            // and lists of different length never match.
            if (_.Count == this._itemTriIndicateur.Valeurs.Count)
            {
                return _.Select((t, i) => t == this._itemTriIndicateur.Valeurs[i]).All(_ => _);
            }

            return false;
        }
    }
}
