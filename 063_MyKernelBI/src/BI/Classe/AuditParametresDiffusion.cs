/*
 * Immutable log parameters for a distribution, serialized as LogParameterDistribution.
 * DistributionId and DistributionName are read from the private readonly fields that the
 * constructor sets once.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    [DataContract(Name = "LogParameterDistribution")]
    public sealed class AuditParametresDiffusion
    {
        [DataMember(Name = "DistributionId")]
        private readonly string _DIFFUSION_ID;

        [DataMember(Name = "DistributionName")]
        private readonly string _DIFFUSION_NOM;

        public AuditParametresDiffusion(string distributionId,
                                        string distributionNom)
        {
            _DIFFUSION_ID  = distributionId;
            _DIFFUSION_NOM = distributionNom;
        }

        public string DistributionId =>
                _DIFFUSION_ID;

        public string DistributionNom =>
                _DIFFUSION_NOM;
    }
}
