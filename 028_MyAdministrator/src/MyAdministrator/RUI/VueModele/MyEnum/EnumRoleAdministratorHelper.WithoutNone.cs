/*
 * Supplies an items source of administrator roles for selection lists.
 */
namespace MyAdministrator.RUI.VueModele.MyEnum
{
    using System.Collections.Generic;
    using MyADMINISTRATOR.RPC.Common;

    public static partial class EnumRoleAdministratorHelper
    {
        #region ConvertDataBaseToDataUI
        /// <summary>
        /// Yields only two roles, system administrator first and then project administrator, and
        /// produces no other enum value.
        /// </summary>
        public static IEnumerable<EnumRoleAdministrator> GetItemsSourceEnumRoleAdministratorWithoutNone()
        {
            yield return EnumRoleAdministrator.AdministrateurSysteme;
            yield return EnumRoleAdministrator.AdministrateurProjet;
        }
        #endregion
    }
}
