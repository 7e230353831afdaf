using System;
using System.Linq;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// New identifiers for the pieces of a pasted model, so that the copy shares none with the model it was copied from.
    /// </summary>
    public static class CopieIdentifiants
    {
        /// <summary>The field takes an identifier that its owner does not hold yet (a new unique one without a generating owner).</summary>
        public static void GenererNouvelId(this ChampBase champ)
        {
            if (champ.Owner is IGenerateurIdentifiant<IChampBase> generateur)
                generateur.GenererEtModifierId<IChampBase>(champ, true, champ.Nom);
            else
                ((IIdentifiableModifiable)champ).SetIdentifiant(Guid.NewGuid().ToString("N"));
        }

        /// <summary>The join's own filters take new identifiers from the join.</summary>
        public static void GenererNouvelId(this Jointure jointure)
        {
            foreach (FiltreBase filtre in jointure.FiltresSupp?.Enumerer().ToList() ?? [])
                jointure.GenererEtModifierId(filtre, true, string.Empty);
        }

        /// <summary>The query's tables are reset for the copy.</summary>
        public static void GenererNouvelId(this Requete requete)
        {
            foreach (Table table in requete.Tables)
                table.ReinitialisePourCopie();
        }

        /// <summary>The filter takes a new unique identifier.</summary>
        public static void GenererNouvelId(this FiltreBase filtre) => ((IIdentifiableModifiable)filtre).SetIdentifiant(Guid.NewGuid().ToString("N"));

        /// <summary>The table's fields take new identifiers.</summary>
        public static void ReinitialisePourCopie(this Table table)
        {
            foreach (ChampBase champ in table.Champs.EnumererArbreChamp().ToList())
                champ.GenererNouvelId();
        }
    }
}
