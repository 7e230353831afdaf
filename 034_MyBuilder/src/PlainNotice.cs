/*
 * Declares a command with no behaviour of its own beyond CommandBase; its constructor hands the
 * base the Aide report-menu entry, resolved through MyEnumHelper.Get.
 */
using System.Linq.Expressions;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.Chart.Tableau;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Tableur;
using MyKernel.RUI.VueModele.Tableur.TableauCroise;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Exceptions;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Module;
using MyKernel.RUI.Module;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.NonSerialized;
using MyFile.Data;

internal sealed class PlainNotice : CommandBase
{
    /// <summary>
    /// Parameterless and internal, so it can be created only within this assembly or its friend
    /// assemblies.
    /// </summary>
    internal PlainNotice() : base(MyEnumHelper.Get(EnumRapportMenu.Aide)) { }
}
