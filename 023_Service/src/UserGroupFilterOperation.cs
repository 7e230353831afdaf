/*
 * Adds users and groups as owners of the model and field usage entries taken from the project
 * scanner, based on the data filters attached to them. ScanGestionUtilisateursGroupes walks every
 * user and every group that has a filter and turns each one into a UtilisationUtilisateurGroupe
 * with ToUtilisation. It records that owner under the model owning each user filter and, when the
 * filter names a field, also under that model and field. DashboardOperation and DiffusionOperation
 * also use ToUtilisation to describe dashboard owners and distribution creators.
 */
using System.Collections.Concurrent;
using MyKernel.BI.BI.Classe;
using MyServer.Service.Classe.Scan;

internal sealed class UserGroupFilterOperation
{
    private readonly ConcurrentDictionary<Modele, UtilisationModele> usagesModeles;
    private readonly ConcurrentDictionary<(Modele Modele, Champ Champ), UtilisationModele> usagesChamps;
    private readonly SourceProjetServeur source;

    public UserGroupFilterOperation(ScanneurProjet scanneur)
    {
        usagesModeles = scanneur.UsagesModeles;
        usagesChamps = scanneur.UsagesChamps;
    }

    public UserGroupFilterOperation(ScanneurProjet scanneur, SourceProjetServeur sourceProjet)
      : this(scanneur)
    {
        source = sourceProjet;
    }

    /// <summary>
    /// Records each user and group whose data filter reads a model field, under that model and that
    /// field; a user or group already recorded there is not added twice.
    /// </summary>
    public void ScanGestionUtilisateursGroupes(GestionUtilisateurs gestionUtilisateurs)
    {
        // Users are cast to the common base type so that groups can be appended to the same
        // sequence.
        IEnumerable<MyKernel.BI.Securite.Classe.UtilisateurBase> porteurs = gestionUtilisateurs.Utilisateurs.Cast<MyKernel.BI.Securite.Classe.UtilisateurBase>().Concat(gestionUtilisateurs.Groupes);
        foreach (var porteur in porteurs.Where(p => p.FiltreWhere != null))
        {
            var utilisation = ToUtilisation(porteur);
            foreach (var filtre in porteur.FiltreWhere.Enumerer().OfType<MyKernel.BI.Securite.Classe.FiltreUtilisateur>())
            {
                // Filters whose owner is not a Modele are skipped.
                if (filtre.Owner is not Modele modele) continue;
                Ajouter(usagesModeles.GetOrAdd(modele, _ => DashboardOperation.NouvelleUtilisation(modele)), utilisation);
                if (filtre.Champ != null) Ajouter(usagesChamps.GetOrAdd((modele, filtre.Champ), _ => DashboardOperation.NouvelleUtilisation(modele)), utilisation);
            }
        }
    }

    /// <summary>
    /// Groups use their name as their login as well; any other UtilisateurBase subtype carries only
    /// its identifier.
    /// </summary>
    internal static UtilisationUtilisateurGroupe ToUtilisation(MyKernel.BI.Securite.Classe.UtilisateurBase utilisateur) => utilisateur switch
    {
        MyKernel.BI.Securite.Classe.UtilisateurGroupe groupe => new UtilisationUtilisateurGroupe { Identifiant = groupe.Identifiant, IsGroupe = true, Nom = groupe.Nom, Login = groupe.Nom },
        MyKernel.BI.Securite.Classe.Utilisateur u => new UtilisationUtilisateurGroupe { Identifiant = u.Identifiant, Login = u.Login, Nom = u.NomUtilisateur, Prenom = u.Prenom },
        _ => new UtilisationUtilisateurGroupe { Identifiant = utilisateur.Identifiant },
    };

    private static void Ajouter(UtilisationModele u, UtilisationUtilisateurGroupe utilisation)
    {
        // Owners are matched by Identifiant, so a user with filters on two fields of one model is
        // listed only once under that model.
        if (u.GetProprietaires().All(p => p.Identifiant != utilisation.Identifiant)) u.GetProprietaires().Add(utilisation);
    }
}
