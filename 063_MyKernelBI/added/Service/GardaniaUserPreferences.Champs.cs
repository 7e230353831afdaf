using System.Linq;
using MyException.FW.Classe;
using MyIdentity.BI.Securite.MyEnum;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;

/// <summary>
/// Champs de session et attributs de l'ancien profil utilisateur.
/// </summary>
internal sealed partial class GardaniaUserPreferences
{
    private const string CleAttributs = "Attributes";
    private const string CleNomAttribut = "Name";
    private const string CleValeursAttribut = "Values";

    private string _lastIpUser;
    private string _lastComputerName;
    private string _lastTsStart;
    private string _lastTsEnd;
    private string _lastTsPing;
    private string _tsLastAutoAnswerMessenger;
    private EnumOrigineUtilisateur _origine;
    private ListeAttributsValeurs _attributsValeurs = new ListeAttributsValeurs();

    internal ListeAttributsValeurs Attributs => _attributsValeurs;

    /// <summary>
    /// L'ancien profil n'enregistre pas d'adresse e-mail.
    /// </summary>
    internal string Email => string.Empty;

    /// <summary>
    /// Chaque attribut enregistré (nom et liste de valeurs) rejoint la liste des attributs ; un nom déjà présent
    /// reçoit les valeurs lues.
    /// </summary>
    private RetourAvecListErreur ChargerAttributsValeurs(GroupePersistantDico groupe)
    {
        RetourAvecListErreur retour = new RetourAvecListErreur();
        if (groupe.GetGroupeListAndRemove(CleAttributs) is IGroupePersistance attributs)
        {
            foreach (GroupePersistantDico groupeAttribut in attributs.OfType<GroupePersistantDico>())
            {
                Attribut attribut = new Attribut(groupeAttribut.GetProprieteAndRemove(CleNomAttribut));
                var valeurs = groupeAttribut.GetListAndRemove(CleValeursAttribut)?.Select(v => new ValeurAttribut(v)).ToList() ?? new();
                if (_attributsValeurs.TryGetValue(attribut, out var existantes))
                    existantes.AddRange(valeurs);
                else
                    _attributsValeurs[attribut] = valeurs;
            }
        }
        return retour;
    }
}
