/*
 * Supplies the fixed, ordered variable lists offered for paths, link-center messages, drive-link
 * messages and file names; each method is a lazy iterator, and the two link lists first replay the
 * email attachment or messenger list and then append their own link variables.
 */
namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumVariablesHelper
{
	public static IEnumerable<EnumVariables> GetEnumVariablesForPath()
	{
		// The path list starts from the element name, whereas the file-name list starts from
		// FileName and also offers Week_WW.
		yield return EnumVariables.ElementName;
		yield return EnumVariables.Date;
		yield return EnumVariables.Day;
		yield return EnumVariables.Month;
		yield return EnumVariables.Year;
		yield return EnumVariables.Week;
		yield return EnumVariables.WeekOfTheMonth;
		yield return EnumVariables.Time;
	}

	public static IEnumerable<EnumVariables> GetEnumVariablesForLinkCenter()
	{
		foreach (var item in GetEmailAttachmentVariables())
		{
			yield return item;
		}

		// Both center link and version variables follow all attachment variables, so they always
		// come last.
		yield return EnumVariables.LinkCenterBE;
		yield return EnumVariables.VersionCenterBE;
	}

	public static IEnumerable<EnumVariables> GetEnumVariablesForLinkDrive()
	{
		foreach (var item in GetEmailMessengerVariables())
		{
			yield return item;
		}

		yield return EnumVariables.DriveLink;
	}

	public static IEnumerable<EnumVariables> GetEnumVariablesForFileName()
	{
		yield return EnumVariables.FileName;
		yield return EnumVariables.Date;
		yield return EnumVariables.Day;
		yield return EnumVariables.Month;
		yield return EnumVariables.Year;
		yield return EnumVariables.Week;
		yield return EnumVariables.Week_WW;
		yield return EnumVariables.WeekOfTheMonth;
		yield return EnumVariables.Time;
	}
}
