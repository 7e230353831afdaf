/*
 * Wraps one EnumTypeReportVM value as a labelled, selectable choice tied to the SuperTypeReportVM
 * group it was created under. ImageType asks TypeReportVMHelper for that value's pictogram on each
 * read.
 */
using System;

namespace MyBuilder.RUI.VueModele
{
    public sealed class TypeReportVM : MyKernel.RUI.VueModele.NommableValeurTraduisibleVM<MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM>
    {
        /// <summary>
        /// Set once by the constructor and returned by GetSuperTypeReport.
        /// </summary>
        readonly SuperTypeReportVM superTypeReport;

        internal TypeReportVM(MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM valeur, Func<MyBuilder.RUI.VueModele.MyEnum.EnumTypeReportVM, string> methodeLibelle, MyKernel.RUI.VueModele.SelecteurUnique<TypeReportVM> selecteur, SuperTypeReportVM superType) :
            base(valeur, methodeLibelle, selecteur)
        {
            superTypeReport = superType;
        }

        internal SuperTypeReportVM GetSuperTypeReport()
        {
            return superTypeReport;
        }

        public string ImageType
        {
            get
            {
                return MyBuilder.RUI.VueModele.Helper.TypeReportVMHelper.GetPictogramme(Valeur);
            }
        }
    }
}
