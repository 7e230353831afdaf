namespace MyData.RUI.VueModele.Regles
{
    using MyCore.FW.Helper;
    using MyKernel.RUI.VueModele;
    using MyTranslation.FW;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Implémente la règle permettant de s'assurer qu'il n'y a pas de doublons de clés dans une liste.
    /// </summary>
	public sealed class RegleClesUniqueDansListe : RegleBase
    {
        private readonly System.Func<List<string>> _getListe;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="getListe">Un accesseur vers la liste à tester.</param>
        public RegleClesUniqueDansListe(System.Func<List<string>> getListe)
        {
            this._getListe = getListe;
        }

        /// <summary>
        /// Implémentation interne de la vérification de la règle.
        /// </summary>
        protected override void InternalVerifier()
        {
            // Keys are compared with the default ordinal comparer, so "Id" and "id" count as
            // different keys. Only keys that occur more than once are kept, and each is reported a
            // single time.
            var clesEnDouble = this._getListe().GroupBy(nomSql => nomSql).Where(nomSql => nomSql.Count() > 1).Select(nomSql => nomSql.Key).ToList();
            if (clesEnDouble.Any())
            {
                this.IsRespected = false;
                // This joins the duplicated key values themselves. An empty list always passes.
                this.Description = Traduction.rs_ClefsEnDouble + Environment.NewLine + clesEnDouble.Concatener(", ");
            }
            else
            {
                this.IsRespected = true;
                this.Description = string.Empty;
            }
        }
    }
}
