/*
 * Immutable holder for one XPath string, constructible only inside this assembly.
 */
namespace MyKernel.RUI.VueModele
{
	public sealed class ItemWebServiceVM
	{
		private readonly string _xpath;

		public string Xpath => _xpath;

		internal ItemWebServiceVM(string xPath)
		{
			_xpath = xPath;
		}
	}
}
