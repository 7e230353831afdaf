/*
 * Describes one model execution in the running-jobs list: it passes the job token, start time,
 * display text, ETL task and progress state to TacheEnCoursBaseVM, stores the model name string,
 * and shows the translated model label as its task type.
 */
using MyAdministrator.RUI.Resources.Fenetres.Utilisateurs.TaskManager;
using MyAdministrator.RUI.VueModele;
using MyKernel.BI.Classe;
using MyTranslation.FW;
using System;

#region ModeleTask

internal sealed class ModeleTask : TacheEnCoursBaseVM
{
    #region Constructeur

    internal ModeleTask(Jeton jetonBI, DateTime heureLancement, string dateEtHeureAffichage, string nomModele,
        EtlTask tacheEnCoursDC, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression etatExécutionModele, ServiceEcouteurProgrammationClient serviceEcouteurProgrammationClient)
        : base(jetonBI, heureLancement, dateEtHeureAffichage, tacheEnCoursDC, etatExécutionModele, serviceEcouteurProgrammationClient)
    {
        _nomModele = nomModele;
    }

    #endregion

    #region Properties

    private readonly string _nomModele;

    /// <summary>The model's id, which the running-jobs list hands in as the model's name.</summary>
    internal string GetIdModele() => _nomModele;

    public override string TypeTache
    {
        get { return Traduction.rs_Modele; }
    }
    
    public override bool CanArreter
    {
        // A model task can never be stopped from the list.
        get { return false; }
    }

    #endregion
}

#endregion
