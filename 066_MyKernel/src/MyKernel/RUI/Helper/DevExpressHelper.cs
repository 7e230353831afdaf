/*
 * Holds a theme name looked up once when the type loads; InitialiserTheme applies an
 * application-wide theme and turns on default SVG images.
 */
using DevExpress.Xpf.Core;

namespace MyKernel.RUI.Helper;

public static class DevExpressHelper
{
	private static readonly string themeOffice2019White = TextLookup.abt(1998387035);

	public static string GetThemeOffice2019White => themeOffice2019White;

	public static void InitialiserTheme()
	{
		ApplicationThemeHelper.ApplicationThemeName = TextLookup.abt(1998387009);
		ApplicationThemeHelper.UseDefaultSvgImages = true;
	}
}
