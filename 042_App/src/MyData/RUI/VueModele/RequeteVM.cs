/*
 * Presents a query to the view: its name, its tables and a display text built from both. The
 * static constructor computes the names used in property-change notifications once. Every member
 * that changes the name or the tables then raises a change on Texte, because Texte depends on
 * both.
 */
namespace MyData.RUI.VueModele
{
    using MyData.BI.Classe;
    using MyTranslation.FW;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Interface;
    using MyKernel.RUI.VueModele;
    using GalroVik.RUI.VueModele.Interface;
    using MyCore.FW.Helper;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// The debugger shows the query by its name.
    /// </summary>
    [DebuggerDisplay("RequeteVM : Nom ({Nom})")]
    public sealed class RequeteVM : SelectedBaseVM<Requete>, INom
    {
        private readonly ConstructionModeleVM _constructionModeleVM;

        /// <summary>
        /// These are notification names for Nom and Texte, built once for the type.
        /// </summary>
        private static readonly string _nomComplet;
        private static readonly string _requeteTextComplet;

        static RequeteVM()
        {
            var param = System.Linq.Expressions.Expression.Parameter(typeof(RequeteVM), nameof(RequeteVM));
            // A lambda over the Nom getter is built by reflection and passed to
            // GetNomMembreAvecAjout, and the resulting string is used as the notification name.
            var exp = ReflexionHelper<RequeteVM>.GetNomMembreAvecAjout<string>(System.Linq.Expressions.Expression.Lambda<System.Func<RequeteVM, string>>(System.Linq.Expressions.Expression.Property(param, typeof(RequeteVM).GetMethod("get_Nom")!), param));
            _nomComplet = exp;
            
            param = System.Linq.Expressions.Expression.Parameter(typeof(RequeteVM), nameof(RequeteVM));
            exp = ReflexionHelper<RequeteVM>.GetNomMembreAvecAjout<string>(System.Linq.Expressions.Expression.Lambda<System.Func<RequeteVM, string>>(System.Linq.Expressions.Expression.Property(param, typeof(RequeteVM).GetMethod("get_Texte")!), param));
            _requeteTextComplet = exp;
        }

        internal RequeteVM(ConstructionModeleVM constructionModeleVM, Requete requete, ISelecteur parent) : base(requete, parent)
        {
            this._constructionModeleVM = constructionModeleVM;
        }

        /// <summary>
        /// Change les tables binded de cette requete.
        /// </summary>
        /// <param name="tables">Les tables binded.</param>
        internal void ReplaceTables(IEnumerable<Table> tables)
        {
            // The bound table list is cleared and then refilled, and Texte is refreshed because it
            // lists the table names.
            this.ObjetBinded.Tables.Clear();
            this.ObjetBinded.Tables.AddRange(tables);
            this.OnPropertyChanged(_requeteTextComplet);
        }

        public string Nom
        {
            get => this.ObjetBinded.Nom;
            internal set
            {
                this.ObjetBinded.Nom = value;
                // Texte starts with the name, so it is notified along with Nom.
                this.OnPropertyChanged(_nomComplet);
                this.OnPropertyChanged(_requeteTextComplet);
            }
        }

        public string Texte
        {
            get
            {
                var modele = this._constructionModeleVM.ObjetBinded;
                // Under a commercial licence, a locked query shows a protection message naming the
                // extension instead of its own text.
                if (modele.InfoExtension.IsLicenceCommerciale)
                {
                    if (this.ObjetBinded.IsRequeteVerrouilled)
                        return string.Format(Traduction.rs_RequeteProtegedParExtension0, modele.InfoExtension.NomExtension);
                }

                List<string> TablesNames = this.ObjetBinded.Tables.Select(x => x.Nom).ToList();
                string nom = string.Join(", ", TablesNames);
                // With no tables, only the name is shown. For example, Nom "Q1" with tables A and
                // B gives "Q1: A, B".
                if (!TablesNames.Any())
                    return Nom;
                    
                return Nom + ": " + nom;
            }
        }

        /// <summary>
        /// This lets callers refresh Texte after changes that do not go through Nom or
        /// ReplaceTables.
        /// </summary>
        internal void NotifyTexteChanged()
        {
            OnPropertyChanged(_requeteTextComplet);
        }

        public bool IsHerited => this.ObjetBinded.Heritage.IsItemVerrouilled;
    }
}
