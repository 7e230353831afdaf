using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.Moteur.Classe.Zoom
{
    /// <summary>
    /// Exécution d'un zoom sur les enregistrements d'un modèle (030's SourceReportBase
    /// returns one per model, ExecutionZoomMultiReport derives from it, the zoom views of 034/066 dispose of it).
    /// </summary>
    public abstract class ExecutionZoomBase : IDisposable
    {
        /// <summary>Vrai pour le zoom d'un multi-report, dont les champs sont groupés par report.</summary>
        public virtual bool IsExecutionMultiReport => false;

        /// <summary>Vrai pour le zoom d'un modèle du projet, dont la requête est lue par le moteur.</summary>
        public virtual bool IsExecutionMySystem => false;

        public abstract IEnumerable<Table> GetTablesDesChamps(IModeleSource modele, IEnumerable<Champ> champsDestination, FiltreGroupe where, FiltreGroupe having, EnumTypeExecution execution);

        public abstract IEnumerable<ChampBase> GetChampsZoom(IModeleSource modele);

        public abstract IEnumerable<ChampBase> GetChampsDesTables(IModeleSource modele, IEnumerable<Table> tables, IEnumerable<ChampBase> champCalculed);

        public abstract RetourAvecErreur<int> NombreLignesZoom();

        public abstract RetourAvecErreur<List<string>> ColonnesZoom(IModeleSource modele);

        public abstract bool IsUtiliseToutChampPourZoom(IModeleSource modele);

        /// <summary>Closes the connection that the zoom keeps open while its rows are read; a zoom that holds none has nothing to close.</summary>
        public virtual void FermerConnexion()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
