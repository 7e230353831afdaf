using MyCore.FW.Helper;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;

namespace MyBuilder.RUI.VueModele
{
    public partial class AlerteVM
    {
        private sealed partial class AlerteScope
        {
            public bool Matches(NommableValeurVM<EnumAlerteAppliqueA> item) => item.Valeur == Alerte.AppliqueA;

            /// <summary>
            /// The format chosen is stored as its code (FormatAvanced).
            /// </summary>
            public bool Matches(NommableValeurVM<EnumFormatAlerte> item) => (int)item.Valeur == Alerte.FormatAvanced;

            /// <summary>
            /// A date or duplicate alert stores its choice as the code of the value in Detail1.
            /// </summary>
            public bool Matches(NommableValeurVM<EnumAlerteSurbrillanceDate> item) => ((int)item.Valeur).ToString() == Alerte.Detail1;

            public bool Matches(NommableValeurVM<EnumAlerteSurbrillanceDouble> item) => ((int)item.Valeur).ToString() == Alerte.Detail1;
        }

        private sealed partial class TypeScope
        {
            public bool Matches(NommableAlerteAvancedVM item) => item.Valeur == TypeAlerteResult;
        }

        private sealed partial class DelegateCache
        {
            public NommableCategorisedZoneVM CreateZoneVM(Zone zone) => zone.CreerNommableCategorieValeur(false);

            public NommableCategorisedZoneVM CreateChangedZoneVM(Zone zone) => zone.CreerNommableCategorieValeur(false);

            public NommableValeurVM<EnumAlerteAppliqueA> CreateValeurVM(EnumAlerteAppliqueA valeur) => new(valeur, v => v.GetStringValue(valeurParDefaut: v.ToString()));

            public NommableValeurVM<EnumFormatAlerte> CreateValeurVM(EnumFormatAlerte valeur) => new(valeur, v => v.GetStringValue(valeurParDefaut: v.ToString()));

            public NommableValeurVM<EnumAlerteSurbrillanceDate> CreateValeurVM(EnumAlerteSurbrillanceDate valeur) => new(valeur, v => v.GetStringValue(valeurParDefaut: v.ToString()));

            public NommableValeurVM<EnumAlerteSurbrillanceDouble> CreateValeurVM(EnumAlerteSurbrillanceDouble valeur) => new(valeur, v => v.GetStringValue(valeurParDefaut: v.ToString()));

            /// <summary>
            /// A new date alert starts on the first choice of the list, yesterday.
            /// </summary>
            public bool IsDefaultDate(NommableValeurVM<EnumAlerteSurbrillanceDate> item) => item.Valeur == EnumAlerteSurbrillanceDate.Hier;
        }
    }
}
