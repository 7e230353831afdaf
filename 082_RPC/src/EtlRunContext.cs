using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyServer.RPC.ServiceETL;

internal sealed partial class EtlRunContext
{
    private readonly ServiceETLServeur serviceETL;
    private readonly Jeton jeton;
    private readonly string idProgrammation;
    private readonly string programId;
    private readonly string idSchema;
    private readonly bool option;
    private readonly IETLSimple etl;

    /// <summary>
    /// C'est la tâche en cours d'exécution
    /// </summary>
    private Task<RetourAvecErreur> tacheEnCours;
    /// <summary>
    /// Date du début du traitement courant
    /// </summary>
    private DateTime dateDebut;

    private bool isTermine;

    private EnumEtatTraitement etatTraitement;

    private readonly List<string> messages;

    /// <summary>
    /// Each argument is kept in the field of its name; the service goes to serviceETL.
    /// </summary>
    internal EtlRunContext(ServiceETLServeur service, Jeton jeton, string idProgrammation, string programId, string idSchema, bool option, IETLSimple etl)
    {
        serviceETL = service;
        this.etl = etl;
        this.jeton = jeton;
        this.idSchema = idSchema;
        this.idProgrammation = idProgrammation;
        this.programId = programId;
        this.option = option;
        messages = new List<string>();
    }
}
