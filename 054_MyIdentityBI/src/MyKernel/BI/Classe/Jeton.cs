/*
 * Describes who is running which product from where: each token records a project name, a user
 * name, the DNS host name, the NetBIOS name, a session name, the product, two client version
 * values from Editeur and a flag from FabriqueIsTse.IsTse. The token is serialized as a data
 * contract named Token with English member names. The public constructors read these values from
 * the local machine. JetonServeur builds a server-product token, and GetJetonPourProto rebuilds a
 * token from given values without reading the environment. Machine and Session have private
 * setters, so every field is fixed once a constructor has run.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.Service;

namespace MyKernel.BI.Classe
{
    [DataContract(Name = "Token")]
    public sealed class Jeton
    {
        /// <summary>
        /// The wire names in DataMember differ from the field names, so renaming a field keeps the
        /// serialized form, while changing a Name changes what peers see.
        /// </summary>
        [DataMember(Name = "ProjectName")] private readonly string nomProjet;
        [DataMember(Name = "UserName")] private readonly string nomUtilisateur;
        [DataMember(Name = "Computer")] private string machine;
        [DataMember(Name = "NetBios")] private readonly string netBios;
        [DataMember(Name = "Session")] private string session;
        [DataMember(Name = "Product")] private readonly EnumProduit produit;
        [DataMember(Name = "ClientVersion")] private readonly Version versionClient;
        [DataMember(Name = "CompleteClientVersion")] private readonly string versionCompleteClient;
        [DataMember(Name = "IsTSE")] private readonly bool isTSE;

        /// <summary>
        /// Leaves every field at its default, and only code in this assembly can call it.
        /// </summary>
        internal Jeton() { }

        /// <summary>
        /// Builds a token with a null project name, filled from the local machine as in the
        /// two-argument constructor.
        /// </summary>
        public Jeton(EnumProduit produit) : this(null, produit)
        {
        }

        public Jeton(string nomProjet, EnumProduit produit)
        {
            this.nomProjet = nomProjet;
            // Machine is set before the user name because the next line builds the user name from
            // it.
            Machine = Dns.GetHostName();
            // The user name here is not the logged-in user but Constant.jetonBackend followed by
            // the DNS host name, so two such tokens built on one host share a user name.
            nomUtilisateur = Constant.jetonBackend + Machine;
            netBios = Environment.MachineName;
            // Session holds the OS user name of the process, through JetonHelper.GetSessionName.
            Session = JetonHelper.GetSessionName();
            this.produit = produit;
            versionClient = Editeur.Version;
            versionCompleteClient = Editeur.VersionComplete;
            // The && short-circuits, so FabriqueIsTse.IsTse runs only on Windows, and on any other
            // platform the flag is false.
            isTSE = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && FabriqueIsTse.IsTse();
        }

        /// <summary>
        /// Same as the two-argument constructor, except that the caller supplies the user name
        /// instead of deriving it from the host name.
        /// </summary>
        public Jeton(string nomProjet, string nomUtilisateur, EnumProduit produit)
        {
            this.nomProjet = nomProjet;
            this.nomUtilisateur = nomUtilisateur;
            Machine = Dns.GetHostName();
            netBios = Environment.MachineName;
            Session = JetonHelper.GetSessionName();
            this.produit = produit;
            versionClient = Editeur.Version;
            versionCompleteClient = Editeur.VersionComplete;
            isTSE = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && FabriqueIsTse.IsTse();
        }

        /// <summary>
        /// Server token: empty project name, product Server and the given user name, with machine,
        /// session and versions read locally.
        /// </summary>
        public static Jeton JetonServeur(string nomUtilisateur)
        {
            return new Jeton(String.Empty, nomUtilisateur, EnumProduit.Server);
        }

        private Jeton(string nomProjet, string nomUtilisateur, string machine, string netBios, string session, EnumProduit produit, Version versionClient, string versionCompleteClient, bool isTSE)
        {
            this.nomProjet = nomProjet;
            this.nomUtilisateur = nomUtilisateur;
            Machine = machine;
            this.netBios = netBios;
            Session = session;
            this.produit = produit;
            this.versionClient = versionClient;
            this.versionCompleteClient = versionCompleteClient;
            this.isTSE = isTSE;
        }

        /// <summary>
        /// Rebuilds a token from nine given values without touching DNS, the environment or
        /// Editeur, and nothing is checked or defaulted.
        /// </summary>
        public static Jeton GetJetonPourProto(
            string nomProjet,
            string nomUtilisateur,
            string machine,
            string netBios,
            string session,
            EnumProduit produit,
            Version versionClient,
            string versionCompleteClient,
            bool isTSE)
        {
            return new Jeton(
                nomProjet,
                nomUtilisateur,
                machine,
                netBios,
                session,
                produit,
                versionClient,
                versionCompleteClient,
                isTSE);
        }

        public string NomProjet => nomProjet;
        public string NomUtilisateur => nomUtilisateur;

        public string Machine
        {
            get => machine;
            private set => machine = value;
        }

        public string NetBios => netBios;

        public string Session
        {
            get => session;
            private set => session = value;
        }

        public EnumProduit Produit => produit;
        public Version VersionClient => versionClient;
        public string VersionCompleteClient => versionCompleteClient;
        public bool IsTSE => isTSE;

        /// <summary>
        /// Builds text starting with Token by appending each non-empty string among project, user,
        /// machine and session. Product and Version are always appended, and the TSE part is added
        /// only when IsTSE is true.
        /// </summary>
        public string ToDebugString()
        {
            var debugString = "<Token";
            if (!String.IsNullOrEmpty(NomProjet))
            {
                debugString = debugString + " ProjectName=\"" + NomProjet;
            }
            if (!String.IsNullOrEmpty(NomUtilisateur))
            {
                debugString = debugString + "\" UserName=\"" + NomUtilisateur;
            }
            if (!String.IsNullOrEmpty(Machine))
            {
                debugString = debugString + "\" Computer=\"" + Machine;
            }
            if (!String.IsNullOrEmpty(Session))
            {
                debugString = debugString + "\" Session=\"" + Session;
            }
            debugString = debugString + "\" Product=\"" + Produit.ToString();
            debugString = debugString + "\" Version=\"" + VersionClient.ToString();
            if (IsTSE)
            {
                debugString += "\" TSE=\"1";
            }
            return debugString;
        }
    }
}
