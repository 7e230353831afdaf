/*
 * Lists every value of the administrator role enum and turns each role into its translated label.
 * GetRoles supplies the choices and GetLibelle gives the text shown for each one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MyAdministrator.BI.Classe;
using MyTranslation.FW;

namespace MyAdministrator.RUI.VueModele.MyEnum
{
    public static partial class EnumRoleAdministratorHelper
    {
        public static IEnumerable<EnumRoleAdministrator> GetRoles()
        {
            return Enum.GetValues(typeof(EnumRoleAdministrator)).Cast<EnumRoleAdministrator>();
        }

        public static string GetLibelle(this EnumRoleAdministrator role)
        {
            switch (role)
            {
                case EnumRoleAdministrator.AdministrateurSysteme:
                    return Traduction.rs_RoleAdministrateurSysteme;
                case EnumRoleAdministrator.AdministrateurProjet:
                    return Traduction.rs_RoleAdministrateurProjet;
            }
            // Any role without a case above, including an integer cast to the enum, throws here
            // instead of returning an empty label.
            throw new ArgumentOutOfRangeException(nameof(role), role, null);
        }
    }
}
