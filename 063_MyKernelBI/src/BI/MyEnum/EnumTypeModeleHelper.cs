/*
 * Labels each model type, and works out the type of a given model object from its class and, for
 * file models, from its query kind.
 */
using MyKernel.BI.BI.Classe;

using MyCore.FW.Classe;

using Modele = MyKernel.BI.BI.Classe.Modele;

using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class EnumTypeModeleHelper
{
    public static string GetLibelle(this EnumTypeModele typeModele)
    {
        switch (typeModele)
        {
            case EnumTypeModele.Simple:
                return Traduction.rs_ModeleSimple;

            case EnumTypeModele.Conso:
                return Traduction.rs_ModeleConso;

            case EnumTypeModele.Excel:
                return Traduction.rs_ModeleExcel;

            case EnumTypeModele.Texte:
                return Traduction.rs_ModeleTexte;

            case EnumTypeModele.WebService:
                return Traduction.rs_ModeleWebService;

            // Rest shares the WebService label, so the two types read the same in any list.
            case EnumTypeModele.Rest:
                return Traduction.rs_ModeleWebService;

            default:
                throw new ArgumentOutOfRangeException(nameof(typeModele));
        }
    }

    /// <summary>
    /// Patterns are tried top to bottom: ModeleConso first, then ModeleFichier by its
    /// TypeRequeteur, throwing for a requeteur not listed, then ModeleRest. Anything else gives
    /// Simple, including a null modele, since the discard pattern also matches null.
    /// </summary>
    public static EnumTypeModele TypeModele(this Modele modele)
        => modele switch
        {
            ModeleConso => EnumTypeModele.Conso,
            ModeleFichier modeleFichier => modeleFichier.TypeRequeteur switch
            {
                EnumTypeRequeteur.SQL => EnumTypeModele.Simple,
                EnumTypeRequeteur.Excel => EnumTypeModele.Excel,
                EnumTypeRequeteur.Texte => EnumTypeModele.Texte,
                EnumTypeRequeteur.WebService => EnumTypeModele.WebService,
                _ => throw new ArgumentOutOfRangeException()
            },
            ModeleRest => EnumTypeModele.Rest,
            _ => EnumTypeModele.Simple
        };
}
