using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Lecture d'un objet [DataContract] depuis son texte JSON.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Un texte qui n'est pas du JSON de T lève une SerializationException.
        /// </summary>
        public static T LireJSon<T>(string json)
        {
            using (var flux = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(flux);
            }
        }

        /// <summary>
        /// Le texte JSON d'un objet [DataContract], que LireJSon relit.
        /// </summary>
        public static string EcrireJSon<T>(T objet)
        {
            using (var flux = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(T)).WriteObject(flux, objet);
                return Encoding.UTF8.GetString(flux.ToArray());
            }
        }
    }
}
