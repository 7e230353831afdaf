using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RPC.Client;
using MyServer.RPC.ServiceETL;

/// <summary>
/// What ControleurETL and the ETL services read of a registered ETL run, over the fields its constructor sets: the
/// user's token, the schedule, program and schema, the simulation flag, the engine, the
/// state, the start date and the task that ends the run.
/// </summary>
internal sealed partial class EtlRunContext
{
    private readonly DateTime lancement = DateTime.Now;

    internal ServiceETLServeur Service => serviceETL;

    internal Jeton JetonIdentification => jeton;

    internal string IdProgrammation => idProgrammation;

    internal string ProgramId => programId;

    internal string IdSchema => idSchema;

    internal bool EstSimulation() => option;

    internal IETLSimple Etl => etl;

    /// <summary>The run as the ETL services list it.</summary>
    internal EtlRunContext EngineETL => this;

    internal DateTime Lancement => lancement;

    internal DateTime DebutExecution { get => dateDebut; set => dateDebut = value; }

    internal EnumEtatTraitement EtatTraitement { get => etatTraitement; set => etatTraitement = value; }

    /// <summary>The task that ends when the run ends (a run not launched yet is ended).</summary>
    internal Task<RetourAvecErreur> TaskETLTerminee
    {
        get => tacheEnCours ?? Task.FromResult(RetourAvecErreur.OperationReussie);
        set
        {
            tacheEnCours = value;
            value?.ContinueWith(_ => isTermine = true);
        }
    }

    internal bool ETLEnCours => !isTermine && tacheEnCours != null;

    internal List<string> ListeMessageMiseAJourCallBack => messages;

    internal JetonEtatTraitement JetonEtatTraitement => GetJetonEtatTraitement();

    internal JetonEtatTraitement GetJetonEtatTraitement() => new JetonEtatTraitement(jeton, etatTraitement);

    internal string GetMasterDebugString(bool avecJeton) =>
        $" {idSchema} {etatTraitement} {lancement:yyyy-MM-dd HH:mm:ss}" + (avecJeton && jeton != null ? $" {jeton.NomUtilisateur}/{jeton.NomProjet}/{jeton.Produit}" : string.Empty);
}

/// <summary>The ETL, callback and secondary server of a client's ETL session, as ControleurETL and the services read and replace them.</summary>
internal sealed partial class EtlCallBackWriter
{
    internal IETLSimple Etl { get => _ETLSimple; set => _ETLSimple = value; }

    internal IETLSimple EngineETL => _ETLSimple;

    internal IETLSimple GetEtl() => _ETLSimple;

    internal Jeton Jeton => _Jeton;

    internal MyKernel.BI.Service.Interface.IServiceETLCallBack CallBackEtl { get; set; }

    internal (bool, ServiceRepartitionClient, ServeurSecondaire) Repartition { get => _disponibilite; set => _disponibilite = value; }
}
