using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// What ProcessusReporting hands the table creation before a run: the user and its groups, the
/// models with their connection, the connections themselves and the connection identifier,
/// each sent to the creation service through the private Ajouter* calls.
/// </summary>
internal sealed partial class TableauCreationHandler
{
    internal event EventHandler<MyBuilder.Engine.Events.ProgressionExecutionEventArgs> OnProgression
    {
        add => _progression += value;
        remove => _progression -= value;
    }

    /// <summary>The report's table, created by the service from the saved report, stamped with the report's time.</summary>
    internal Task<RetourAvecListErreurEtWarnings<MyBuilder.Engine.Service.RetourTableauTableur>> CreerTableauAsync(ReportExecutableBase report, MyTableur.FW.FW.MyEnum.EnumTableur tableur,
        bool isViderReport, MyKernel.Engine.Moteur.Classe.RecuperateurValeurs recuperateur, AuditParametres auditParametres)
        => this.m_Fabrique.CreerTableauAsync(tableur, report.Enregistrer(), isViderReport, report.GetHorodatage(), recuperateur, auditParametres);

    internal RetourAvecErreur GestionDesEnregistrementsWrapper(GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
        => AjouterUtilisateurAsync(gestionUtilisateurs, utilisateur).GetAwaiter().GetResult();

    internal Task<RetourAvecErreur> GestionDesEnregistrementsWrapperAsync(Utilisateur utilisateur, GestionUtilisateurs gestionUtilisateurs)
        => AjouterUtilisateurAsync(gestionUtilisateurs, utilisateur);

    internal RetourAvecErreur GestionDesEnregistrementsWrapper(string idConnexion, Modele modele)
        => AjouterModeleAsync(modele, idConnexion).GetAwaiter().GetResult();

    internal Task<RetourAvecErreur> GestionDesEnregistrementsWrapperAsync(string idConnexion, Modele modele)
        => AjouterModeleAsync(modele, idConnexion);

    internal RetourAvecErreur GestionDesEnregistrementsDuiReport(IdentifiantConnexion identifiantConnexion)
        => AjouterIdentifiantConnexionAsync(identifiantConnexion).GetAwaiter().GetResult();

    internal Task<RetourAvecErreur> GestionDesEnregistrementsDuiReportAsync(IdentifiantConnexion identifiantConnexion)
        => AjouterIdentifiantConnexionAsync(identifiantConnexion);

    /// <summary>The service's copy of the connection is replaced by the one given.</summary>
    internal RetourAvecErreur ViderUneConnexionBaseDeDonnee(ConnexionBaseDeDonnee connexion)
        => AjouterConnexionAsync(connexion).GetAwaiter().GetResult();

    internal Task<RetourAvecErreur> ViderUneConnexionBaseDeDonneeAsync(ConnexionBaseDeDonnee connexion)
        => AjouterConnexionAsync(connexion);

    internal RetourAvecErreur ViderUneConnexionWebService(ConnexionWebService connexion)
        => AjouterConnexionWebServiceAsync(connexion).GetAwaiter().GetResult();

    internal Task<RetourAvecErreur> ViderUneConnexionWebServiceAsync(ConnexionWebService connexion)
        => AjouterConnexionWebServiceAsync(connexion);

    internal void AnnulerExecution(GalroVik.FW.MyEnum.EnumEtatExecution etatExecution)
        => this.m_Fabrique.AnnulerCreerTableau(etatExecution, null);

    /// <summary>The user and the groups of the user manager that hold it, as the service loads them.</summary>
    private static Tuple<GroupePersistantBinaire, List<GroupePersistantBinaire>> GetLDAP(GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur)
    {
        var groupes = (gestionUtilisateurs?.GetGroupesDeUtilisateur(utilisateur) ?? Enumerable.Empty<UtilisateurGroupe>())
            .Select(ToBinaire).ToList();
        return Tuple.Create(ToBinaire(utilisateur), groupes);
    }

    private static GroupePersistantBinaire ToBinaire(UtilisateurBase item)
    {
        var groupe = new GroupePersistantDico(item.Cle);
        item.Enregistrer(groupe, EnumEnregistrerArgs.AvecDependantExceptEnfantRecursif);
        return groupe.ToGroupePersistantBinaire();
    }
}
