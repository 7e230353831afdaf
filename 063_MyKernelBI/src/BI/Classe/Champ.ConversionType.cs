using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Helper;
using MyTranslation.FW.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// The formula that reads this field as another type: the field's reference inside the formula engine's conversion
    /// function towards that type, in the given language; a type with no conversion function reads the field as it is.
    /// </summary>
    public partial class Champ
    {
        public string ConvertirVersLeType(EnumChamp type, EnumLangue langue)
        {
            EnumFormule? conversion = type switch
            {
                EnumChamp.Entier => EnumFormule.Fonction_vers_entier,
                EnumChamp.Decimal or EnumChamp.Reel => EnumFormule.Fonction_vers_reel,
                EnumChamp.Montant => EnumFormule.Fonction_vers_montant,
                EnumChamp.Date => EnumFormule.Fonction_vers_date,
                EnumChamp.DateHeure => EnumFormule.Fonction_vers_date_heure,
                EnumChamp.Booleen or EnumChamp.Boolean => EnumFormule.Fonction_vers_boolean,
                _ => null
            };
            string reference = this.InterpreterChamp();
            return conversion is null ? reference : FormuleBIHelper.GetNomFormule(conversion.Value, langue) + "(" + reference + ")";
        }
    }
}
