/*
 * Builds an account with its users, groups and embedded licences from a CompteSystemeDTO; the
 * scalar values are fixed at construction. The constructor first creates every user and group,
 * then links them both ways with GererUserEtGroup. Only after that does it build the licences,
 * whose Groupe is resolved against the groups already built. The three lists stay mutable.
 * RemoveGroupeAD and RemoveGroupe take a group out of Groupes and out of each user's group list.
 */
using MyException.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentityProvider.Abstraction.Interface;

namespace MyAdministrator.BI.Classe;

public sealed class CompteSysteme
{
    private readonly int _Id;
    private readonly string _Nom;
    private readonly IConfigurationIdentityProvider _ConfigurationIdentityProvider;
    private readonly bool _IsSynchroAuto;
    private readonly string _CleLicence;
    private readonly EnumEditionProduit _Edition;
    private readonly List<UtilisateurSysteme> _Utilisateurs = new();
    private readonly List<GroupeSysteme> _Groupes = new();
    private readonly List<EmbeddedLicence> _LicencesEmbedded = new();

    internal CompteSysteme(CompteSystemeDTO compteSystemeDto)
    {
        _Id = compteSystemeDto.Id;
        _Nom = compteSystemeDto.NomCompte;
        _ConfigurationIdentityProvider = compteSystemeDto.ConfigurationIdentityProvider;
        _IsSynchroAuto = compteSystemeDto.IsSynchroAuto;
        _CleLicence = compteSystemeDto.CleLicence;
        _Edition = compteSystemeDto.Edition;

        // il y a d'abord les utilisateurs
        foreach (var user in compteSystemeDto.Users)
        {
            var utilisateurSysteme = new UtilisateurSysteme();
            utilisateurSysteme.InitialiserFromDTO(user);
            Utilisateurs.Add(utilisateurSysteme);
        }

        // puis les groupes
        foreach (var groupe in compteSystemeDto.Groups)
        {
            var groupeSysteme = new GroupeSysteme();
            groupeSysteme.InitialiserFromDTO(groupe);
            Groupes.Add(groupeSysteme);
        }

        // il faut relier les utilisateurs aux bons groupes
        GererUserEtGroup(compteSystemeDto.Users, Utilisateurs, compteSystemeDto.Groups, Groupes);

        // puis les licences enbeddeds
        foreach (var licenceDto in compteSystemeDto.Embeddeds)
        {
            var licenceEmbedded = new EmbeddedLicence();
            licenceEmbedded.InitialiserFromDTO(licenceDto);

            // A licence whose group id matches no built group gets a null Groupe rather than an
            // error, because FirstOrDefault is used.
            if (licenceDto.Groupe != null)
            {
                licenceEmbedded.Groupe = Groupes.FirstOrDefault(x => x.Id == licenceDto.Groupe.Id);
            }

            LicencesEmbedded.Add(licenceEmbedded);
        }
    }

    public int Id => _Id;

    public string Nom => _Nom;

    public IConfigurationIdentityProvider ConfigurationIdentityProvider => _ConfigurationIdentityProvider;

    public bool IsSynchroAuto => _IsSynchroAuto;

    public string CleLicence => _CleLicence;

    public EnumEditionProduit Edition => _Edition;

    public List<UtilisateurSysteme> Utilisateurs => _Utilisateurs;

    public List<GroupeSysteme> Groupes => _Groupes;

    public List<EmbeddedLicence> LicencesEmbedded => _LicencesEmbedded;

    /// <summary>
    /// For each user DTO, finds the built user with the same Id and adds the built groups that the
    /// DTO lists. It then does the same from each group to its users. First throws
    /// InvalidOperationException when an id in the DTOs has no built counterpart, so every
    /// referenced user and group must appear in Users and Groups.
    /// </summary>
    private static void GererUserEtGroup(IEnumerable<UserLicenceDTO> usersDto, IReadOnlyList<UtilisateurSysteme> users, IEnumerable<GroupeLicenceDTO> groupesDto, IReadOnlyList<GroupeSysteme> groupes)
    {
        // il faut ajouter les bons group au user
        foreach (var userDto in usersDto)
        {
            var user = users.First(x => x.Id == userDto.Id);
            var groupesOfUser = userDto.Groupes.Select(x => groupes.First(y => y.Id == x.Id)).Where(x => x is not null);
            user.Groupes.AddRange(groupesOfUser);
        }

        // il faut ajouter les bons users au groupes
        foreach (var groupeDto in groupesDto)
        {
            var groupe = groupes.First(x => x.Id == groupeDto.Id);
            var usersOfGroup = groupeDto.Users.Select(x => users.First(y => y.Id == x.Id)).Where(x => x is not null);
            groupe.Utilisateurs.AddRange(usersOfGroup);
        }
    }

    /// <summary>
    /// Looks up a group by its Sid among those with a positive Id and asks the serialisation client
    /// to remove it by Id. On success, RemoveGroupe drops it from the local lists. An unknown Sid
    /// is not an error: the method returns success with 0. A failed remote call returns the
    /// client's result and leaves the group in the lists.
    /// </summary>
    public RetourAvecErreur<int> RemoveGroupeAD(string groupeSid, ServiceSerialisationClient serviceSerialisationClient)
    {
        // Verifier d'abord que le groupe existe
        var groupe = Groupes.FirstOrDefault(x => x.Id > 0 && groupeSid == x.Sid);
        if (groupe != null && groupe.Id > 0)
        {
            var retour = serviceSerialisationClient.RemoveGroup(groupe.Id);
            groupe.Id = 0;

            if (!retour.IsOperationReussie)
            {
                return new RetourAvecErreur<int>(0, retour);
            }

            RemoveGroupe(groupe);
        }

        return new RetourAvecErreur<int>(0, true);
    }

    /// <summary>
    /// Removes the group from the account and from each user's list; List.Remove does nothing where
    /// the group is absent.
    /// </summary>
    public void RemoveGroupe(GroupeSysteme groupe)
    {
        Groupes.Remove(groupe);

        foreach (var utilisateurSysteme in Utilisateurs)
        {
            utilisateurSysteme.Groupes.Remove(groupe);
        }
    }
}
