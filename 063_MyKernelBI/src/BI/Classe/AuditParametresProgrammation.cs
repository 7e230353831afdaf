/*
 * Immutable log parameters for a schedule, serialized as LogParameterSchedule, with the
 * SchedulesName and SchedulesId members on the private fields.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    [DataContract(Name = "LogParameterSchedule")]
    public sealed class AuditParametresProgrammation
    {
        [DataMember(Name = "SchedulesName")]
        private readonly string _PROGRAMMATION_NOM;

        [DataMember(Name = "SchedulesId")]
        private readonly string _PROGRAMMATION_ID;

        /// <summary>
        /// The ID comes first and the name second; the assignments below run in the other order,
        /// which has no effect.
        /// </summary>
        public AuditParametresProgrammation(string programmationId,
                                            string programmationNom)
        {
            _PROGRAMMATION_NOM = programmationNom;
            _PROGRAMMATION_ID  = programmationId;
        }

        public string ProgrammationNom =>
                _PROGRAMMATION_NOM;

        public string ProgrammationId =>
                _PROGRAMMATION_ID;
    }
}
