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
    private readonly string texte1;
    private readonly string texte2;
    private readonly string texte3;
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
    /// Arguments are mapped to fields out of order: valeur2 goes to texte1, valeur3 to texte2 and
    /// valeur4 to texte3.
    /// </summary>
    internal EtlRunContext(ServiceETLServeur @immutable, Jeton valeur1, string valeur2, string valeur3, string valeur4, bool valeur5, IETLSimple valeur6)
    {
        serviceETL = @immutable;
        etl = valeur6;
        jeton = valeur1;
        texte3 = valeur4;
        texte1 = valeur2;
        texte2 = valeur3;
        option = valeur5;
        messages = new List<string>();
    }
}
