using System;
using MyException.FW.Classe;

namespace MyKernel.BI.Moteur
{
    /// <summary>
    /// L'environnement d'évaluation d'un filtre sur une ligne de l'entrepôt (SortieETLDatawarehouseBase.GetEnregistrements) :
    /// celui de l'exécution en cours, partagé.
    /// </summary>
    internal sealed class Environment
    {
        internal static readonly Environment globalEnvironment = new Environment();

        private Environment()
        {
        }
    }
}

namespace MyETL.Engine.Moteur
{
    public abstract partial class SortieETLDatawarehouseBase
    {
        /// <summary>
        /// La valeur écrite dans l'entrepôt : une valeur nulle devient DBNull pour un écrivain qui passe par des
        /// paramètres de commande (IsTraiterNullDW), les autres passent telles quelles.
        /// </summary>
        public RetourAvecErreur<object?> TraiterValeurPourDW(object? valeur, int index)
        {
            return new RetourAvecErreur<object?>(valeur == null && IsTraiterNullDW() ? DBNull.Value : valeur);
        }
    }
}

namespace MyETL.Engine.Moteur
{
    /// <summary>
    /// Stand-in of the string hider that SortieETLDatawarehouseBase reads its SQL keywords through (called signature
    /// only; returns an empty string, see the README's "Hidden strings").
    /// </summary>
    internal static class ResourceStringCache
    {
        internal static string hh(int id) => string.Empty;
    }
}

namespace MyETL.Engine.Moteur
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using MyKernel.BI.BI.Classe;
    using MyKernel.BI.BI.Interface;
    using MyKernel.BI.Execution.Classe;
    using MyKernel.BI.Execution.Formule;
    using MyKernel.BI.Execution.Interface;

    internal static class FiltreEntrepotHelper
    {
        /// <summary>
        /// Le filtre de l'exécution sur la ligne courante d'un reader de l'entrepôt : les champs que ses formules nomment,
        /// lus dans la colonne de leur nom SQL, puis le filtre calculé sur eux par le calculateur du noyau.
        /// </summary>
        internal static bool Evaluer(this IFiltreGroupeExecution filtre, IDataReader reader, ConnexionBaseDeDonnee connexion, IReadOnlyBaseDeDonnee baseDeDonnee, MyKernel.BI.Moteur.Environment environnement)
        {
            List<Champ> champs = filtre.Enumerer().OfType<IFiltreExecution>().Where(x => x.FormuleTelbeZa != null)
                .SelectMany(x => x.FormuleTelbeZa.EnumererFormulesChamp()).Select(x => x.Champ).OfType<Champ>().Distinct().ToList();
            var enregistrement = new Enregistrement(champs.Select(x => reader[x.NomSQL]).Select(x => x is DBNull ? null : x).ToArray());
            List<ChampCalculateur> champsCalculateur = champs.Select(x => new ChampCalculateur(new ChampFormuleExecutionBI<Champ>(x, x.FormuleTelbeZa, x.Agregation, MyKernel.BI.BI.MyEnum.EnumCalcul.SQL), x, false, x.Nom)).ToList();
            return new MyKernel.BI.Moteur.Calculateur(false, string.Empty).CalculerEtFiltrer(new[] { new RetourAvecListErreur<Enregistrement>(enregistrement) }, champsCalculateur, filtre, false, false).Any();
        }
    }
}
