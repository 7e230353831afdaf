using MyAdministrator.RUI.VueModele;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using System;
using static MyTranslation.FW.Traduction;

/// <summary>
/// A running command task shown in supervision; it can never be stopped from the console.
/// </summary>
internal sealed class CommandTaskVM : TacheEnCoursBaseVM
{
    #region Fields

    /// <summary>Le nom de la commande</summary>
    private readonly string _nomCommande;

    /// <summary>The program's id, which the running-jobs list hands in as the command's name.</summary>
    internal string IdProjet => _nomCommande;

    internal string IdProgrammation => (Parent as ProgrammationTask)?.IdProgrammation;

    #endregion Fields

    #region Constructeur

    /// <summary>
    /// Initialise une nouvelle instance de la classe CommandTaskVM.
    /// </summary>
    /// <param name="jeton">le jeton de tâche</param>
    /// <param name="dateDebut">la date de départ en UTC</param>
    /// <param name="nomUtilisateur">le nom de l'utilisateur</param>
    /// <param name="nomCommande">le nom de la commande</param>
    /// <param name="data">la tâche de programmation</param>
    /// <param name="etat">l'état de la tache en cours</param>
    /// <param name="service">le service d'écoute des événements</param>
    internal CommandTaskVM(Jeton jeton, DateTime dateDebut, string nomUtilisateur, string nomCommande, ProgrammationTask data, EnumEtatProgression etat, ServiceEcouteurProgrammationClient service) : base(jeton, dateDebut, nomUtilisateur, data, etat, service)
    {
        _nomCommande = nomCommande;
    }

    #endregion Constructeur

    #region Properties

    /// <summary>Gets le type de tâche en cours</summary>
    public override string TypeTache => rs_Commande;

    /// <summary>Gets a value indicating whether l'objet pris en charge par le serveur peut être arrété.</summary>
    public override bool CanArreter => false;

    #endregion Properties
}
