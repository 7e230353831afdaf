/*
 * Lists services under explicit integer values from 0 to 24, each used once with no gaps. Because
 * every value is written out, reordering members leaves their numbers unchanged; a new member
 * takes the next free number, 25.
 */
using System;

namespace MyIdentity.BI.Service.MyEnum
{
    public enum EnumService
    {
        Serialisation = 0,

        Licence = 1,

        Projets = 2,

        Persistance = 3,

        Authentification = 4,

        RequeteurSQL = 5,

        RequeteurTexte = 6,

        RequeteurExcel = 7,

        ETL = 8,

        ETLEnCours = 9,

        CreationTableau = 10,

        Expedition = 11,

        Streaming = 12,

        LDAP = 13,

        Programmation = 14,

        Console = 15,

        ExcelRubanBuilder = 16,

        ExcelRubanFreemium = 17,

        PowerPointRubanBuilder = 18,

        WordRubanBuilder = 19,

        RequeteurWebService = 20,

        Repartition = 21,

        UtilisateurLicence = 22,

        ServeurLicence = 23,

        TokenGraphRecuperation = 24,
    }
}
