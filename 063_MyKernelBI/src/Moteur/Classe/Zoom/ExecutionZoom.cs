using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;

namespace MyKernel.BI.Moteur.Classe.Zoom
{
    /// <summary>
    /// Zoom sur les enregistrements d'un modèle du projet (030's SourceReport creates it, the
    /// zoom view models of 034/066 initialise its query and enumerate its records). The tables that the ticked fields
    /// need are those that the SQL preparation puts in its FROM clause.
    /// </summary>
    public sealed class ExecutionZoomMySystem : ExecutionZoomBase
    {
        private RequeteurClientBase _Requeteur;
        private readonly TimeSpan? _TimeOut;

        public ExecutionZoomMySystem(ConfigurationServeur configuration, EnumProduit produit, PersistanceProjetClient persistanceProjet, EnumTypeRequeteur typeRequeteur, TimeSpan? timeOut)
        {
            Configuration = configuration;
            Produit = produit;
            PersistanceProjet = persistanceProjet;
            TypeRequeteur = typeRequeteur;
            _TimeOut = timeOut;
        }

        public ConfigurationServeur Configuration { get; }
        public EnumProduit Produit { get; }
        public PersistanceProjetClient PersistanceProjet { get; }
        public EnumTypeRequeteur TypeRequeteur { get; }

        public override bool IsExecutionMySystem => true;

        /// <summary>Opens the reader that the parameter's kind asks for (SQL, text, Excel) and runs its query.</summary>
        public RetourAvecErreur InitialiserRequete(IParametreRequeteur parametre)
        {
            FermerConnexion();
            _Requeteur = parametre switch
            {
                ParametreRequeteurTexte => new RequeteurClientTexte(Configuration, _TimeOut),
                ParametreRequeteurExcel => new RequeteurClientExcel(Configuration, _TimeOut),
                ParametreRequeteurSQL => new RequeteurClientSQL(Configuration, _TimeOut),
                _ => throw new MyCore.FW.Classe.InterneException($"Le type de requeteur : {parametre?.GetType().Name} n'est pas pris en charge par l'application"),
            };
            return _Requeteur.InitialiserRequete(parametre);
        }

        public IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererEnregistrement() => _Requeteur?.EnumererEnregistrement() ?? Enumerable.Empty<RetourAvecListErreur<Enregistrement>>();

        public override IEnumerable<Table> GetTablesDesChamps(IModeleSource modele, IEnumerable<Champ> champsDestination, FiltreGroupe where, FiltreGroupe having, EnumTypeExecution execution)
        {
            if (modele is not Modele modeleSource)
                return Enumerable.Empty<Table>();
            var champs = champsDestination.Select(c => (IFormuleExecutionBI<Champ>)c).ToList();
            return PreparateurMoteurSQL.PreparerGenererListeEnregistrementSourceOuDW(modele, modeleSource, champs, where, having, false, execution, false).Tables;
        }

        public override IEnumerable<ChampBase> GetChampsZoom(IModeleSource modele) => modele.ChampsDestinations();

        /// <summary>The destination fields whose tables are all loaded, then the calculated fields.</summary>
        public override IEnumerable<ChampBase> GetChampsDesTables(IModeleSource modele, IEnumerable<Table> tables, IEnumerable<ChampBase> champCalculed)
        {
            var chargees = tables.ToList();
            var champs = modele.ChampsDestinations().EnumererArbreChamp().OfType<Champ>()
                .Where(c => GetTablesDesChamps(modele, new[] { c }, new FiltreGroupe(), null, EnumTypeExecution.Source).All(chargees.Contains))
                .Cast<ChampBase>();
            return champCalculed == null ? champs : champs.Concat(champCalculed);
        }

        public override RetourAvecErreur<int> NombreLignesZoom() => _Requeteur?.NombreLignesZoom() ?? RetourAvecErreurHelper.Create(0);

        public override RetourAvecErreur<List<string>> ColonnesZoom(IModeleSource modele)
            => _Requeteur?.Colonnes() ?? RetourAvecErreurHelper.Create(GetChampsZoom(modele).OfType<Champ>().Select(c => c.Nom).ToList());

        public override bool IsUtiliseToutChampPourZoom(IModeleSource modele) => false;

        public override void FermerConnexion()
        {
            _Requeteur?.Dispose();
            _Requeteur = null;
        }

        public override void Dispose() => FermerConnexion();
    }

    /// <summary>
    /// Zoom sur les enregistrements d'un modèle fichier lu en local (030's local report source
    /// and 042's model editor create it over the file manager, ZoomBaseVM reads the file through it and stores the
    /// number of lines read). The whole file is read, so every field of the model is zoomed.
    /// </summary>
    public sealed class ExecutionZoomFichier : ExecutionZoomBase
    {
        public ExecutionZoomFichier(GestionnaireFichierSource gestionnaire)
        {
            Gestionnaire = gestionnaire;
        }

        public GestionnaireFichierSource Gestionnaire { get; }

        public int NombreLigneZoom { get; set; }

        public override IEnumerable<Table> GetTablesDesChamps(IModeleSource modele, IEnumerable<Champ> champsDestination, FiltreGroupe where, FiltreGroupe having, EnumTypeExecution execution)
            => (modele as Modele)?.Tables ?? Enumerable.Empty<Table>();

        public override IEnumerable<ChampBase> GetChampsZoom(IModeleSource modele) => modele.ChampsDestinations();

        public override IEnumerable<ChampBase> GetChampsDesTables(IModeleSource modele, IEnumerable<Table> tables, IEnumerable<ChampBase> champCalculed)
            => champCalculed == null ? GetChampsZoom(modele) : GetChampsZoom(modele).Concat(champCalculed);

        public override RetourAvecErreur<int> NombreLignesZoom() => RetourAvecErreurHelper.Create(NombreLigneZoom);

        public override RetourAvecErreur<List<string>> ColonnesZoom(IModeleSource modele)
            => RetourAvecErreurHelper.Create(GetChampsZoom(modele).EnumererArbreChamp().OfType<Champ>().Select(c => c.Nom).ToList());

        public override bool IsUtiliseToutChampPourZoom(IModeleSource modele) => true;
    }
}
