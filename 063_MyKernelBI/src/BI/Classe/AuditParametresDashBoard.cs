/*
 * Immutable log parameters for a dashboard: its ID, its name and whether it is embedded, each set
 * once by the constructor. They are serialized as LogParameterDashBoard, and the DataMember
 * attributes sit on the readonly fields, so the serializer works on the fields and not on the
 * get-only properties.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.Classe
{
    [DataContract(Name = "LogParameterDashBoard")]
    public sealed class AuditParametresDashBoard
    {
        [DataMember(Name = "DashboardId")]
        private readonly string _DASHBOARD_ID;
        
        [DataMember(Name = "DashboardName")]
        private readonly string _DASHBOARD_NOM;
        
        [DataMember(Name = "IsEmbedded")]
        private readonly bool _IS_EMBEDDED;

        public AuditParametresDashBoard(string dashboardId,
                                        string dashboardNom,
                                        bool   isEmbedded)
        {
            _DASHBOARD_ID   = dashboardId;
            _DASHBOARD_NOM  = dashboardNom;
            _IS_EMBEDDED    = isEmbedded;
        }

        public string DashboardId =>
                _DASHBOARD_ID;

        public string DashboardNom =>
                _DASHBOARD_NOM;

        public bool IsEmbedded =>
                _IS_EMBEDDED;
    }
}
