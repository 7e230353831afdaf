/*
 * Multi-value converter that builds a backslash-separated path for an authorization cell. It joins
 * the names from EnumererParents in reverse order, then the column's parent header if there is
 * one, then the column user's name. For example, parents yielded as B then A, header H and user U
 * give A\B\H\U. Any other input yields an empty string.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;

internal sealed class AutorisationCheminConverter : IMultiValueConverter
{
	public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
	{
		if (values != null && values.Length == 2 && values[0] is ElementAvecAutorisationsBaseVM qItemVM && values[1] is ColonneAutorisationVM qColonne)
		{
			var tResult = $"{string.Join(@"\", qItemVM.EnumererParents().Reverse().Select(x => x.Nom))}";

			if (qColonne.Parent != null)
				tResult += $@"\{qColonne.Parent.Header}";

			tResult += $@"\{((INom)qColonne.UtilisateurBaseVm).Nom}";

			return tResult;
		}
		else
			return string.Empty;
	}

	public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
