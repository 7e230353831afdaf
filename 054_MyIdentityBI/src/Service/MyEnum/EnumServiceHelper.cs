/*
 * Maps each EnumService value to a string through a switch. Each of the 25 listed members calls
 * StringTable.zy with its own integer argument and returns the result. Any other value, such as an
 * int cast to EnumService that matches no member, throws.
 */
namespace MyIdentity.BI.Service.MyEnum
{
    using MyIdentity.BI.Service;

    public static class EnumServiceHelper
    {
        /// <summary>
        /// An extension method, so it can be called as service.GetSousDomaine().
        /// </summary>
        public static string GetSousDomaine(this EnumService service)
        {
            // Each case returns at once, so the order of the cases does not affect the result.
            switch (service)
            {
                case EnumService.Persistance:
                    return StringTable.zy(-980498448);
                case EnumService.Projets:
                    return StringTable.zy(-980498558);
                case EnumService.RequeteurTexte:
                    return StringTable.zy(-980498544);
                case EnumService.RequeteurWebService:
                    return StringTable.zy(-980498521);
                case EnumService.RequeteurExcel:
                    return StringTable.zy(-980498623);
                case EnumService.RequeteurSQL:
                    return StringTable.zy(-980498604);
                case EnumService.ETL:
                    return StringTable.zy(-980498567);
                case EnumService.ETLEnCours:
                    return StringTable.zy(-980498573);
                case EnumService.CreationTableau:
                    return StringTable.zy(-980498686);
                case EnumService.Expedition:
                    return StringTable.zy(-980498648);
                case EnumService.Streaming:
                    return StringTable.zy(-980498629);
                case EnumService.LDAP:
                    return StringTable.zy(-980500277);
                case EnumService.Programmation:
                    return StringTable.zy(-980500284);
                case EnumService.Console:
                    return StringTable.zy(-980500248);
                case EnumService.ExcelRubanBuilder:
                    return StringTable.zy(-980500250);
                case EnumService.ExcelRubanFreemium:
                    return StringTable.zy(-980500338);
                case EnumService.PowerPointRubanBuilder:
                    return StringTable.zy(-980500311);
                case EnumService.WordRubanBuilder:
                    return StringTable.zy(-980500300);
                case EnumService.Authentification:
                    return StringTable.zy(-980500387);
                case EnumService.Licence:
                    return StringTable.zy(-980500382);
                case EnumService.Serialisation:
                    return StringTable.zy(-980500368);
                case EnumService.Repartition:
                    return StringTable.zy(-980500476);
                case EnumService.UtilisateurLicence:
                    return StringTable.zy(-980500458);
                case EnumService.ServeurLicence:
                    return StringTable.zy(-980500431);
                case EnumService.TokenGraphRecuperation:
                    return StringTable.zy(-980500028);
                // A new enum member must get its own case here, or this method will throw for it.
                default:
                    // The exception's argument is also taken from StringTable.zy, with its own
                    // integer key.
                    throw new System.ArgumentOutOfRangeException(StringTable.zy(-980499997));
            }
        }
    }
}
