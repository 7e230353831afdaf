/*
 * Format owner that also exposes a FormatTableauCroise.
 */
using MyBuilder.BI.BI.Classe;

namespace MyBuilder.BI.BI.Interface
{
	public interface IFormatTableauCroiseOwner : IFormatReportOwner
	{
		FormatTableauCroise FormatTableauCroise { get; }
	}
}
