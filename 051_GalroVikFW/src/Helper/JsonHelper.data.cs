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
    }
}
