/*
 * A named model with a replaceable identifier, seen from the ETL side: the models it uses, its
 * loading mode and its flags.
 */
using MyKernel.BI.BI.MyEnum;
using System.Collections.Generic;

namespace MyKernel.BI.BI.Interface
{
    public interface IModeleETL : INom, IIdentifiableModifiable
    {
        IEnumerable<IModeleETL> ModelesUtilised { get;  }
        bool IsInclureSourceETL { get; }
        EnumChargementETL ChargementETL { get; }
        bool IsCocheModeleSourceAutomatique { get; }
        /// <summary>
        /// The default body ignores isNomComplet and returns Nom, so an implementer that keeps it
        /// gets the same name for both forms.
        /// </summary>
        string GetNomPourETL(bool isNomComplet) => Nom;
        EnumTypeModele GetTypeModele() => EnumTypeModele.Simple;
    }
}
