/*
 * Builds two lazy sequences of EnumConnexion values from EnumHelper.GetValeurs. Both leave out any
 * value for which IsIn(EnumConnexion.Fichier) holds, and the second also narrows the result to
 * three listed connection kinds.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;

namespace MyDatabase.Interface.MyEnum
{
    public static partial class EnumConnexionHelper
    {
        public static IEnumerable<EnumConnexion> GetValeursSansFichier
        {
            get
            {
                foreach (EnumConnexion valeur in EnumHelper.GetValeurs<EnumConnexion>())
                {
                    if (valeur.IsIn(EnumConnexion.Fichier))
                        continue;

                    yield return valeur;
                }
            }
        }

        public static IEnumerable<EnumConnexion> GetValeursForCoreFW
        {
            get
            {
                IEnumerable<EnumConnexion> valeurs = EnumHelper.GetValeurs<EnumConnexion>()
                    .Where(x => !x.IsIn(EnumConnexion.Fichier));

                IEnumerable<EnumConnexion> liaiseon = [EnumConnexion.AccessOleDB,
                    EnumConnexion.PostgreSQL,
                    EnumConnexion.MySQL];

                // Intersect keeps the order of GetValeurs and drops duplicates. The result
                // therefore holds at most AccessOleDB, PostgreSQL and MySQL, and lacks any of them
                // that GetValeurs does not return.
                return valeurs.Intersect(liaiseon);
            }
        }
    }
}
