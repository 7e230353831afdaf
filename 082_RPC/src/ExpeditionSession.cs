using GalroVik.FW.Classe;
using GalroVik.FW.Enumeration;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyMessenger.BI.Service.Classe;
using MyMessenger.RPC.Client;
using System.Collections.Concurrent;

using TacheEnCoursServeur = MyKernel.BI.Service.TacheEnCours;
using MyExtensionManagerAPI.RPC.Client;
using MyIdentity.BI.util;

/// <summary>
/// Session d'envoi lancée par le serveur en utilisant les services de messenger.
/// </summary>
internal sealed partial class ExpeditionSession
{
    #region Fields

    /// <summary>
    /// Not readonly, since InitialiserExpeditionSimple assigns it after construction.
    /// </summary>
    private MyMessenger.BI.Service.Interface.IExpeditionSimple _ExpeditionSimple;
    private readonly MyServer.RPC.ServiceExpedition.ServiceExpeditionServeur _ServiceExpeditionServeur;
    private readonly MyKernel.BI.Classe.Jeton? _Jeton;
    private readonly string? _idProjet;
    private readonly string? _ip;
    private System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur>? _TaskRunner;
    DateTime _debut;
    private MyKernel.BI.Moteur.MyEnum.EnumEtatProgression _Etat;

    #endregion Fields

    #region Methods

    /// <summary>
    /// Constructeur de la classe <see cref="ExpeditionSession"/>.
    /// </summary>
    /// <param name="serviceExpeditionServeur">Service d'envoi du serveur.</param>
    /// <param name="Jeton">Jeton définissant le projet associé à l'opération.</param>
    /// <param name="idProjet">Identifiant du projet.</param>
    /// <param name="ip">Adresse du client.</param>
    /// <param name="expeditionSimple">Service permet d'envoyer.</param>
    internal ExpeditionSession(MyServer.RPC.ServiceExpedition.ServiceExpeditionServeur serviceExpeditionServeur, MyKernel.BI.Classe.Jeton Jeton, string idProjet, string ip, MyMessenger.BI.Service.Interface.IExpeditionSimple expeditionSimple)
    {
        _ServiceExpeditionServeur = serviceExpeditionServeur;
        _Jeton = Jeton;
        _idProjet = idProjet;
        _ip = ip;
        // Called last, so the token, project and address are already set when the sending service
        // is initialised.
        InitialiserExpeditionSimple(expeditionSimple);
    }

    /// <summary>
    /// Keeps the sending service of this session and marks it waiting.
    /// </summary>
    private void InitialiserExpeditionSimple(MyMessenger.BI.Service.Interface.IExpeditionSimple expeditionSimple)
    {
        _ExpeditionSimple = expeditionSimple;
        _debut = DateTime.Now;
        _Etat = MyKernel.BI.Moteur.MyEnum.EnumEtatProgression.EnAttente;
    }

    internal MyKernel.BI.Classe.Jeton? GetJeton() => _Jeton;

    internal MyMessenger.BI.Service.Interface.IExpeditionSimple GetExpedition() => _ExpeditionSimple;

    /// <summary>
    /// The sending service itself.
    /// </summary>
    internal MyMessenger.BI.Service.Interface.IExpeditionSimple Os => _ExpeditionSimple;

    /// <summary>
    /// Launches the expedition and keeps its task.
    /// </summary>
    internal System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> Lancer(int idExpedition)
    {
        _Etat = MyKernel.BI.Moteur.MyEnum.EnumEtatProgression.EnCours;
        _TaskRunner = _ExpeditionSimple.LancerAsync(idExpedition);
        return _TaskRunner;
    }

    #endregion Methods
}
