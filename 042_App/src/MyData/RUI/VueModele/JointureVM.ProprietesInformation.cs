/*
 * Names the four join properties treated as information, namely the two fields, the text and the
 * filter text, yielded in that order.
 */
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using GalroVik.RUI.VueModele;
using System.Collections.Generic;
using GalroVik.FW.Localisation;
using GalroVik.FW.Service;
using System.Windows;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using MyKernel.RUI.Service.Interop;
using MyKernel.RUI.Service;

namespace MyData.RUI.VueModele
{
    public sealed partial class JointureVM : SelectedBaseVM<Jointure>, IJointureInformation
    {
        private static IEnumerable<string> EnumererNomsProprietesInformation()
        {
            yield return Champ1Name;
            yield return Champ2Name;
            yield return TexteName;
            yield return FiltreTexteName;
        }
    }
}
