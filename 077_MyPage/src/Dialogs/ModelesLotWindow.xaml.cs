/*
 * Window showing a DashboardBatchEditVM, set as DataContext right after InitializeComponent;
 * NomUniquePourSizeForm returns the key VariableModeleForm.
 */
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.Vue.Helpers;
using System.Windows;
using MyPage.RUI.VueModele;
using GalroVik.RUI.VueModele.Ouverture;
using MyKernel.BI.BI.Classe;

namespace Dialogs
{
	internal sealed partial class ModelesLotWindow : MyWindow
	{
		public override string NomUniquePourSizeForm { get { return "VariableModeleForm"; } }

		public ModelesLotWindow(DashboardBatchEditVM p_variables)
		{
			InitializeComponent();

			DataContext = p_variables;
		}
	}
}
