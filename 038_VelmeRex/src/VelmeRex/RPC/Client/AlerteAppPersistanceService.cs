/*
 * Client-side calls of AlerteAppPersistanceService built on GrpcClientHelper, using the class's
 * _client, _entete and _creationToken members, which it does not set itself.
 * GetConfigurationExterneAsync sends an application id and turns the ConfigurationExterneResponse
 * oneof into either a ConfigurationExterneDTO or an exception. The DefineConditionsAsync
 * overloads, one per value type, each build a DefineConditionsRequest from a calculation id, a
 * condition id and a collection converted with ToLovProto.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Configuration;
using ModellBD;
using VelmeRex.BI;
using MyCore.BI;
using MyCore.FW;
using MyException.FW;
using GalroVik.FW;
using MyIdentity.BI;
using MyPersistance.FW;
using TelbeZa.RPC;
using System.Runtime.ExceptionServices;
using GuidProto = global::TelbeZa.RPC.GuidProto;

namespace VelmeRex.RPC.Client
{
    /// <summary>
    /// Représente comme son nom l'indique, une AlerteApp
    /// </summary>
    public partial class AlerteAppPersistanceService : GrpcClientHelper
    {

        /// <summary>
        /// Returns the converted configuration, or throws when the server answered with an error or
        /// with no member set.
        /// </summary>
        public async Task<ConfigurationExterneDTO> GetConfigurationExterneAsync(Guid idApp)
        {
            // The Guid is sent as text in AppId, in the 36-character hyphenated form produced by
            // Guid.ToString().
            var toutElement = new GuidProto
            {
                AppId = idApp.ToString()
            };
            // Every call reuses the _entete metadata and the expiration date held by the class's
            // token.
            var reponse = await _client.GetConfigurationExterneAsync(toutElement, _entete, _creationToken.ExpirationDate);
            // Dispatches on the active oneof member: Configuration is the success path, and Erreur
            // is turned into an exception.
            if (reponse.RetourCase == ConfigurationExterneResponse.RetourOneofCase.Configuration)
            {
                return reponse.Configuration.ToEntity();
            }
            else if (reponse.RetourCase == ConfigurationExterneResponse.RetourOneofCase.Erreur)
            {
                // The server's RetourAvecCodeErreurProto is passed whole to
                // ExceptionAvecCodeErreur, so callers receive its error details instead of a
                // result.
                throw new ExceptionAvecCodeErreur(reponse.Erreur);
            }
            else
            {
                // Reached when the reply set neither member (case None); the case name is appended
                // with no separator, giving "Type de retour inconnuNone".
                throw new NotSupportedException("Type de retour inconnu" + reponse.RetourCase.ToString());
            }

        }

        /// <summary>
        /// Every overload builds DefineConditionsRequestToSend from the same three inputs and
        /// differs only in the collection type passed to ToLovProto, whose result fills field 3.
        /// </summary>
        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<object> conditionValues)
        {
            // DefineConditionsRequest leaves out null and zero values when written, so a null
            // conditionId omits field 2 while an empty string is still sent, and an idCalcul of 0
            // is not serialized.
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<string> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<int> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<long> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<Guid> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }
        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<bool> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<DateTime> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        /// <summary>
        /// The list may contain null entries; they are handed to ToLovProto as they are.
        /// </summary>
        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<DateTime?> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<double> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<decimal> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        /// <summary>
        /// Domain object lists also go through ToLovProto and land in the same
        /// ConditionValuesObject field as the primitive lists.
        /// </summary>
        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<ObjetMetier> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<ObjetAIdNomme> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }
        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<ObjetBDDUtilisateur> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, List<ObjetBDDUtilisateurGenerique> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        /// <summary>
        /// The dictionary overloads pass the whole dictionary to ToLovProto, so its key/value
        /// content ends up in the same ConditionValuesObject field used by the list overloads.
        /// </summary>
        public async Task DefineConditionsAsync(long idCalcul, string conditionId, Dictionary<object, object> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, Dictionary<string, string> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, Dictionary<int, int> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, Dictionary<long, long> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

        public async Task DefineConditionsAsync(long idCalcul, string conditionId, Dictionary<Guid, Guid> conditionValues)
        {
            var DefineConditionsRequestToSend = new DefineConditionsRequest() { CalculId = idCalcul, ConditionId = conditionId, ConditionValuesObject = conditionValues.ToLovProto() };
            return;
        }

    }
}
