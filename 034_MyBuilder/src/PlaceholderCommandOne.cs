/*
 * Command whose only content is a fixed French label about changing the FlagsAlternatifs field of
 * the filter view model; it adds no behaviour of its own to CommandBase.
 */
using MyTableur.FW.VueModele.Classe.MyTableauBase;
using GalroVik.FW.Classe;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.BI.BI.MyClasse.RequeteSimpleFiltre;
using MyKernel.BI.BI.Helper;
using MyBuilder.BI.BI.Classe.XmlElementConfig;
using GalroVik.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.BI.BI.Classe.PropertySerializer;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Attribut;


internal sealed class PlaceholderCommandOne : CommandBase
{
    internal PlaceholderCommandOne()
        : base("Modification du champs \"FlagsAlternatifs\" du filtreVM")
    {
    }
}
