/*
 * Gathers static helpers for fields: flattening a field tree, naming a model's SQL index and
 * building the synthetic Count measure, whose definition depends on the calculation mode.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Helper
{
    public static partial class ChampHelper
    {
        /// <summary>
        /// Delegates to the generic EnumererArbre, giving ChampGroupe as the group type and
        /// List&lt;ChampBase&gt; as its child collection type.
        /// </summary>
        public static IEnumerable<ChampBase> EnumererArbreChamp(this IEnumerable<ChampBase> enumere)
        {
            return enumere.EnumererArbre<ChampBase, ChampGroupe, List<ChampBase>>();
        }

        public static string GetNomIndex(Projet projet, Modele modele, List<string> nomsIndex, int tailleMax) {
            // Only models aimed at the data warehouse use the ETL table name; otherwise, or when
            // that name is empty, the project's generated table name is used instead, e.g. table
            // Ventes gives the candidate Ventes_index, which NomUnique then checks against the
            // names already taken and the length limit.
            var nomTable = modele.IsDestinationDW ? modele.ConfigurationETL.GetNomTableSQL() : string.Empty;
            return GenerateurNomSQL.NomUnique(string.IsNullOrEmpty(nomTable) ? projet.GenererNomTableSQL(modele) + "_index" : nomTable + "_index", nomsIndex, tailleMax);
        }

        public static Champ CreerChampCount(string id, EnumCalcul typeCalcul, IChampOwner owner) {
            // In Interne mode each row carries the constant 1 and the count comes from summing
            // those ones.
            if (typeCalcul == EnumCalcul.Interne)
                return new Champ(id, "Count", "Count", null, owner, EnumQualification.Indicateur)
                {
                    NomSQL = "Count",
                    Type = EnumChamp.Entier,
                    Agregation = EnumAgregation.Somme,
                    ChampSource = null,
                    TexteFormule = new TexteFormule("1", EnumLangue.Defaut),
                    Calcul = EnumCalcul.Interne,
                };
            // Any mode other than Interne takes this branch and is set to Calcul = SQL, letting
            // COUNT(*) produce the total with no further aggregation.
            return new Champ(id, "Count", "Count", null, owner, EnumQualification.Indicateur)
            {
                NomSQL = "Count",
                Type = EnumChamp.Entier,
                Agregation = EnumAgregation.Aucune,
                ChampSource = null,
                TexteFormule = new TexteFormule("COUNT(*)", EnumLangue.Defaut),
                Calcul = EnumCalcul.SQL,
            };
        }
    }
}
