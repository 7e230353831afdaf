/*
 * Contract for objects holding a report format's AffectationFormat and header layout.
 */
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;

namespace MyBuilder.BI.BI.Interface
{
	public interface IFormatReportOwner
	{
		EnumAffectationFormat AffectationFormat { get; set; }
		EnumDispositionEnteteTableau DispositionEntete { get; set; }
	}
}
