/*
 * Builds records and registers objects through a single table-creation object chosen in the
 * constructor, and relays that object's progress and cancellation callbacks as events. When the
 * resolved server configuration's flag is true, a CreationTableau is built with this handler as
 * its callback; otherwise the factory builds the creator from the configuration. Each Ajouter
 * method saves its object into a dictionary group keyed by the object's Cle, converts the group to
 * binary, and forwards it. Dispose closes the creator only when the factory built it.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Events;
using MyBuilder.Engine.Service;
using MyException.FW.Classe;
using GalroVik.FW.Diagnostics;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal sealed partial class TableauCreationHandler : IServiceCreationTableauCallBack, IDisposable
{
    /// <summary>
    /// Set once in the constructor; every operation in this class forwards to it.
    /// </summary>
    private readonly ICreationTableauSimple m_Fabrique;
    /// <summary>
    /// True only for a factory-built creator, so Dispose knows to call Fermer.
    /// </summary>
    private readonly bool m_IsCreationLocale;
    /// <summary>
    /// Set by the first cancellation callback so that later ones raise no event.
    /// </summary>
    private bool _annulationDejaGeree = false;
    private EventHandler<ProgressionExecutionEventArgs> _progression;

    internal TableauCreationHandler(ReportExecutableBase report, int quotaSecondes, Audit pAudit)
    {
        ValueTuple<ConfigurationServeur, bool> value = CreationTableauClientHelper.ResolveServerConfiguration(report);
        var configurationServeur = value.Item1;
        // For a multi-report, the list holds each sub-report's source; otherwise CreationTableau
        // receives an empty list.
        if (value.Item2)
        {
            this.m_IsCreationLocale = false;
            var reportList = new List<SourceReportBase>();
            if (report.IsMultiReport)
                reportList.AddRange(report.SousReportList.Select(y => y.Source));
            this.m_Fabrique = new CreationTableau(this, reportList, quotaSecondes, pAudit);
        }
        else
        {
            this.m_IsCreationLocale = true;
            this.m_Fabrique = FabriqueCreationTableauSimple.Fabriquer(configurationServeur, this);
        }
        Projet project = CreationTableauClientHelper.GetProject(report);
        // Project and login may be null. With no project, the token falls back to the Data product
        // as its product.
        var jeton = new Jeton(project?.Nom, configurationServeur?.Login, project?.Produit ?? EnumProduit.Data);
        // Initialisation runs inside the constructor, so each forwarded call reaches a creator
        // that already has the token and audit.
        this.m_Fabrique.Initialiser(jeton, pAudit);
    }

    public void Dispose()
    {
        // A creator built with CreationTableau is not closed here.
        if (this.m_IsCreationLocale)
        {
            this.m_Fabrique.Fermer();
        }
    }

    private async Task<RetourAvecErreur> AjouterIdentifiantConnexionAsync(IdentifiantConnexion iDC)
    {
        // A null identifier sends nothing and returns a result built from true and an empty
        // message.
        if (iDC != null)
        {
            GroupePersistantDico aGroupeDico = new GroupePersistantDico(iDC.Cle);
            iDC.Enregistrer(aGroupeDico);
            return await this.m_Fabrique.AjouterIdentifiantConnexionAsync(aGroupeDico.ToGroupePersistantBinaire());
        }
        return new RetourAvecErreur(true, string.Empty);
    }

    private async Task<RetourAvecErreur> AjouterUtilisateurAsync(GestionUtilisateurs gestionUtilisateur, Utilisateur u)
    {
        // A null user is not sent and yields OperationReussie; otherwise both parts of the GetLDAP
        // result are passed to the creator.
        if (u != null)
        {
            var tuple = GetLDAP(gestionUtilisateur, u);
            return await this.m_Fabrique.AjouterUtilisateurAsync(tuple.Item1, tuple.Item2);
        }
        return RetourAvecErreur.OperationReussie;
    }

    private async Task<RetourAvecErreur> AjouterConnexionAsync(ConnexionBaseDeDonnee pConnexionBDD)
    {
        // Unlike the identifier and user methods, this one has no null check, so the connection
        // must not be null.
        GroupePersistantDico aGroupeDico = new GroupePersistantDico(pConnexionBDD.Cle);
        pConnexionBDD.Enregistrer(aGroupeDico);
        return await this.m_Fabrique.AjouterConnexionAsync(aGroupeDico.ToGroupePersistantBinaire());
    }

    private async Task<RetourAvecErreur> AjouterConnexionWebServiceAsync(ConnexionWebService pConnexionWebService)
    {
        GroupePersistantDico aGroupeDico = new GroupePersistantDico(pConnexionWebService.Cle);
        pConnexionWebService.Enregistrer(aGroupeDico);
        return await this.m_Fabrique.AjouterConnexionWebServiceAsync(aGroupeDico.ToGroupePersistantBinaire());
    }

    internal async Task<RetourAvecListErreurEtWarnings<IEnumerable<object[]>>> GetEnregistrementListAsync(ReportExecutableBase pReport, EnumTableur pEnumTableur, RecuperateurValeurs pRecuperateurValeurs, List<Tuple<int, int>> pListePositionSelection, List<string> pListeValeurSelection, AuditParametres auditParametres)
    {
        // The report's timestamp and saved form go to the creator together with the selection
        // lists and audit parameters, and console lines mark the start and end of the call.
        DateTime? Log_DebutAsync = pReport.GetHorodatage();
        ConsoleHelper.WriteLine("-> [CreationTableau::GetEnregistrementList] : début créer recordset");
        RetourAvecListErreurEtWarnings<IEnumerable<object[]>> result = await this.m_Fabrique.CreerEnregistrementZoomAsync(pEnumTableur, pReport.Enregistrer(), Log_DebutAsync, pRecuperateurValeurs, pListePositionSelection, pListeValeurSelection, auditParametres);
        ConsoleHelper.WriteLine("-> [CreationTableau::GetEnregistrementList] : retour créer recordset");
        return result;
    }

    private async Task<RetourAvecErreur> AjouterModeleAsync(Modele pModele, string pActualName)
    {
        GroupePersistantDico aGroupeDico = new GroupePersistantDico(pModele.Cle);
        pModele.Enregistrer(aGroupeDico);
        return await this.m_Fabrique.AjouterModeleAsync(pActualName, aGroupeDico.ToGroupePersistantBinaire());
    }

    public void CallBack_CreerTableau(ProgressionExecution pProgression)
    {
        // Copies the sub-step label, progress value and request flag into the event args; when no
        // handler is attached, nothing is raised.
        this._progression?.Invoke(this, new ProgressionExecutionEventArgs(pProgression.LibelleSousEtape, pProgression.Progression, pProgression.IsRequeteEnCours));
    }

    public void CallBack_AnnulationCreation(Jeton pJeton)
    {
        // Only the first cancellation raises an event carrying the token, and the flag is set
        // after it, so any repeated cancellation callback is ignored.
        if (!this._annulationDejaGeree)
        {
            this._progression?.Invoke(this, new ProgressionExecutionEventArgs(pJeton));
        }
        this._annulationDejaGeree = true;
    }
}
