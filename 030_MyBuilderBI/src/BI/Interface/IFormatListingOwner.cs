/*
 * Format owner that also exposes a FormatListing.
 */
using MyBuilder.BI.BI.Classe;

namespace MyBuilder.BI.BI.Interface
{
	public interface IFormatListingOwner : IFormatReportOwner
	{
		FormatListing FormatListing { get; }
	}
}
