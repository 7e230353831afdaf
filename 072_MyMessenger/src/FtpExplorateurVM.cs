/*
 * Lists folder contents on an FTP server for an explorer view. The constructor builds a title from
 * the server name and a translated word, then lists the starting path. Listing opens an expedition
 * service client with a token built from the identifier and the configuration login. It asks that
 * client for the directory, then adds one entry to ListeFichier for each name that passes the
 * cached filter. On failure, the returned error is shown to the user instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.RUI.VueModele;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.Service;
using MyMessenger.RUI.Helper;
using MyTranslation.FW;

/// <summary>
/// Explorateur des dossiers d'un serveur FTP.
/// </summary>
internal sealed partial class FtpExplorateurVM : ExplorateurBaseVM
{
    #region Attributs

    private readonly ServeurFTP m_ServeurFtp;
    private readonly ConfigurationServeur m_Configuration;
    private readonly string m_Identifiant;

    #endregion

    #region Constructeurs

    internal FtpExplorateurVM(ServeurFTP serveurFtp, ConfigurationServeur configuration, MyPath chemin, string identifiant)
        : base(chemin, default(ExplorateurBaseVM.EnumTypeFiltre), false)
    {
        m_ServeurFtp = serveurFtp;
        m_Configuration = configuration;
        _Titre = m_ServeurFtp.Nom + StringLookup.Get(-1611807669) + Traduction.rs_Explorateur;
        m_Identifiant = identifiant;
        // The starting path is listed during construction.
        ListDirectory(chemin);
    }

    #endregion

    #region Propriétés

    public override string LibelleCheminAcces
    {
        get { return Traduction.rs_CheminAcces; }
    }

    #endregion

    #region Méthodes

    protected override void GenererListeFichierAsync(MyPath chemin)
    {
        // The using block disposes the client, including on the early return after an error.
        using (ServiceExpeditionClient client = new ServiceExpeditionClient(new ServiceExpeditionCallBackBouchon(), m_Configuration, new Jeton(m_Identifiant, m_Configuration.Login, EnumProduit.Messenger), false))
        {
            RetourAvecErreur<List<string>> retour = client.ListDirectory(m_ServeurFtp, chemin.GetPath(true));
            // On failure the error is shown and ListeFichier is left unchanged.
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return;
            }

            // The filter delegate is stored in a static field on first use, and names it rejects
            // are skipped.
            foreach (string nom in retour.Retour.Where(FiltreCache.fichierFilter ?? (FiltreCache.fichierFilter = FiltreCache.Instance.EstAffichable)))
            {
                // The first argument is whether the name contains a dot: true for "report.txt",
                // false for "archive". Entries are appended, and nothing here clears the list
                // first.
                ListeFichier.Add(new FichierExplorateurVM(new FichierExplorateur(nom.Contains('.'), nom, string.Empty), Selecteur));
            }
        }
    }

    #endregion

    [Serializable]
    private sealed partial class FiltreCache
    {
        public static Func<string, bool> fichierFilter;
        public static readonly FiltreCache Instance = new FiltreCache();
    }
}
