/*
 * Declares a per-project file streaming contract: send, diffuse, receive by name, duplicate a
 * folder, delete a file and close. It also declares the data-contract enum that names where a file
 * lives. Transfers are asynchronous and return message objects; the folder and close operations
 * are synchronous.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace MyKernel.BI.Service.Streaming.Interface
{
    public interface IStreamingSimple
    {
        void Initialiser(string nomProjet);
        string GetVersion();

        Task<MyMessageRetour> EnvoyerFichier(MyStreamMessage message);

        Task<MyMessageRetour> DiffuserFichier(InfoFichierDiffused info);

        IRetourAvecErreur DupliquerRepertoire(string repertoireSource, string repertoireDestination, EnumEmplacementFichier emplacement);

        /// <summary>
        /// Returns void, so a failed deletion is not reported through a result.
        /// </summary>
        void SupprimerFichier(string nomDossier, string nomFichier, EnumEmplacementFichier emplacement);

        Task<MyStreamAvecErreur> RecevoirFichierAvecNom(MyMessageParametre parametre);

        RetourAvecErreur Fermer();
    }
}

namespace MyKernel.BI.Service.Streaming
{
    /// <summary>
    /// Client is an alias with the same underlying value as ConfigurationLocale, so they compare
    /// equal and only two distinct values exist.
    /// </summary>
    [DataContract(Name = "FileLocation", Namespace = "TelbeZa.DataContract")]
    public enum EnumEmplacementFichier
    {
        [EnumMember(Value = "Messenger")]
        Messenger,
        /// <summary>
        /// The serialized value differs from the C# member name, so renaming the member does not
        /// change what is sent.
        /// </summary>
        [EnumMember(Value = "LocalConfiguration")]
        ConfigurationLocale,
        Client = ConfigurationLocale
    }
}
