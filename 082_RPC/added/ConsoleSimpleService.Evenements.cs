using System;
using System.IO;
using System.Linq;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyServer.Service;

/// <summary>
/// What the console hears from the server (messages, lock changes, secondary servers, added projects), passed to its
/// callback, and the adding of a project folder for an account.
/// </summary>
internal sealed partial class ConsoleSimpleService
{
    private void EventMessageRecu(object? sender, MessageEventArgs e) => _serviceCallBack?.CallBack_Journaliser(e.Message);

    private void EventUtilisateurContainerConnectedUnique(object? sender, EventArgs<Tuple<Jeton, bool>> e) =>
        _serviceCallBack?.CallBack_Journaliser($"{e.Propriete.Item1?.NomUtilisateur} : {(e.Propriete.Item2 ? MyTranslation.FW.Traduction.rs_Connecte : MyTranslation.FW.Traduction.rs_Deconnect)}");

    private void SecondaryServerPool_EventConnectionStateChanged(object? sender, ConnectionStateChangedEventArgs e) =>
        _serviceCallBack?.CallBack_EtatServeurSecondaire(e.Serveur.Enregistrer(EnumEnregistrerArgs.MemoireSeulement), e.EtatConnexion);

    private void ServiceAuthentificationServeur_AjoutProjetChanged(object? sender, EventArgs<SourceProjetServeur> e)
    {
        if (e.Propriete != null)
            _serviceCallBack?.CallBack_AjoutProjet(e.Propriete.Configuration.Enregistrer(EnumEnregistrerArgs.IsFull), e.Propriete.Nom, e.Propriete.NomFichierPersistance);
    }

    /// <summary>
    /// Serves the project of the folder under the account: the source is saved with the server's projects, then served
    /// and shown to the consoles.
    /// </summary>
    private RetourAvecErreur AjouterProjet(string p_CheminProjet, InfoCompte p_infoCompte)
    {
        try
        {
            var configuration = new ConfigurationMySystemLocal(p_CheminProjet, EnumProduit.Server);
            var source = new SourceProjetServeur(configuration, Path.GetFileName(Path.TrimEndingDirectorySeparator(p_CheminProjet)), p_infoCompte, null);
            RetourAvecErreur<SourceProjetServeur> retour = _managerProjet.EnregistrerSource(source, p_infoCompte ?? new InfoCompte(), true);
            if (!retour.IsOperationReussie)
                return retour.ToRetourAvecErreur();

            ServiceProjetsServeur.Singleton.Configurations.Add(configuration);
            ProjectServerCache.AjouterProjet(configuration, source);
            _serviceCallBack?.CallBack_AjoutProjet(configuration.Enregistrer(EnumEnregistrerArgs.IsFull), source.Nom, source.NomFichierPersistance);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    /// The consoles learn that the project is no longer served.
    /// </summary>
    private void SupprimerProjetDansTousLesAutresServer(string p_NomProjet) => _serviceCallBack?.CallBack_SupprimerProjet(p_NomProjet);
}
