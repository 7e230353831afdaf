/*
 * Serializable log parameter that holds one dashboard tab name, written as TabName inside a
 * LogParameterDashBoardTab contract.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    [DataContract(Name = "LogParameterDashBoardTab")]
    public sealed class AuditParametresDashBoardOnglet
    {
        [DataMember(Name = "TabName")]
        private readonly string _ONGLET_NOM;

        public AuditParametresDashBoardOnglet(string tabName)
        {
            _ONGLET_NOM = tabName;
        }

        public string TabName =>
                _ONGLET_NOM;
    }
}
