using Microsoft.Extensions.Configuration;
using MyIdentity.BI.Interface;
using MyKernel.BI.BI.Classe;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;

namespace ServerCenter.Models
{
    /// <summary>
    /// A round of a calculation as the calculation routes answer it: the calculation's id, the values and tables of the
    /// round, the reports in error, whether the dashboard has no tab after the round's, or the error of the call.
    /// </summary>
    [DataContract]
    public sealed class RoundResultsDTO
    {
        [DataMember(Name = "calculId")]
        public long CalculId { get; set; }

        [DataMember(Name = "roundOutputs")]
        public List<RoundOutputValueDTO> RoundOutputs { get; set; } = new();

        [DataMember(Name = "reportsErroredIds")]
        public List<string> ReportsErroredIds { get; set; } = new();

        [DataMember(Name = "roundTabulations")]
        public List<RoundTabulationDTO> RoundTabulations { get; set; } = new();

        [DataMember(Name = "calculationFinished")]
        public bool CalculationFinished { get; set; }

        [DataMember(Name = "error")]
        public string Error { get; set; }
    }

    public static class RoundResultsHelper
    {
        /// <summary>The elements as a list.</summary>
        public static List<T> Infix<T>(this IEnumerable<T> elements) => elements.ToList();
    }
}

namespace ServerCenter
{
    /// <summary>
    /// The trace of the calculation calls: on with the setting TraceActive, a call is written when it lasts longer than
    /// DureeMaximaleTrace (seconds, 5 by default).
    /// </summary>
    public static class Parametres
    {
        private static IConfiguration _configuration;

        internal static void Initialiser(IConfiguration configuration) => _configuration = configuration;

        public static bool EstTraceActive() => _configuration?.GetValue("TraceActive", false) == true;

        public static TimeSpan DureeMaximaleTrace() => TimeSpan.FromSeconds(_configuration?.GetValue("DureeMaximaleTrace", 5d) ?? 5d);
    }

    /// <summary>
    /// JSON read back into the Center's types: a licence (the identity server writes its licence claims as JSON) is read
    /// as the token licence of the kernel.
    /// </summary>
    public static class JsonService
    {
        private static readonly JsonSerializerSettings Reglages = new() { Converters = { new LicenceConverter() } };

        public static T Deserialise<T>(string json) => JsonConvert.DeserializeObject<T>(json, Reglages);

        private sealed class LicenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(IAuthLicencePermissions);

            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
                => serializer.Deserialize<AuthLicenceToken>(reader);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
