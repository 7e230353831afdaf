using System.Collections.ObjectModel;
using System.Linq;
using MyBuilder.RUI.VueModele.Helper;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class SuperTypeReportVM
    {
        /// <summary>
        /// The category lists its report types, each chosen through the report's one type selector.
        /// </summary>
        internal SuperTypeReportVM(EnumSuperTypeReportVM valeur, SelecteurUnique<TypeReportVM> selecteur)
            : base(valeur, v => v.GetSuperLibelle())
        {
            _liste = new ObservableCollection<TypeReportVM>(valeur.GetTypeReports().Select(type => new TypeReportVM(type, t => t.GetLibelle(), selecteur, this)));
        }
    }
}
