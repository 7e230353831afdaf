using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    /// <summary>
    /// Broken while a calculated field reads tables that no single query of its model joins: its value would need
    /// several queries.
    /// </summary>
    public sealed class RegleChampCalculedMultiRequete : RegleBase
    {
        private readonly Func<Champ> _GetChamp;
        private readonly Modele _Modele;

        public RegleChampCalculedMultiRequete(Champ champ, Modele modele) : this(() => champ, modele)
        {
        }

        public RegleChampCalculedMultiRequete(Func<Champ> getChamp, Modele modele)
        {
            _GetChamp = getChamp;
            _Modele = modele;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;
            Description = string.Empty;
            Champ champ = _GetChamp();
            if (champ == null || _Modele == null || _Modele.Requetes.Count < 2)
                return;
            List<Champ> champsUtilises = [];
            if (!champ.RemplirChampUtilise(champsUtilises, _Modele, true).IsOperationReussie)
                return;
            List<Table> tables = champsUtilises.Select(champUtilise => champUtilise.Owner).OfType<Table>().Distinct().ToList();
            if (tables.Count > 1 && !_Modele.Requetes.Any(requete => tables.All(requete.ContainsTable)))
            {
                IsRespected = false;
                Description = Traduction.rs_MultiRequete;
            }
        }
    }
}
