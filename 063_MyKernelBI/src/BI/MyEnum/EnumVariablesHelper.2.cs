namespace MyKernel.BI.BI.MyEnum;

public static class EnumVariablesHelper
{
	/// <summary>
	/// Yields the messenger variables in their order, then FileName, so attachments offer
	/// everything a message body does plus the file name.
	/// </summary>
	public static IEnumerable<EnumVariables> GetEmailAttachmentVariables()
	{
		foreach (var item in GetEmailMessengerVariables())
		{
			yield return item;
		}

		yield return EnumVariables.FileName;
	}

	public static IEnumerable<EnumVariables> GetEmailMessengerVariables()
	{
		// Order here is the order callers receive; the attachment, portal-link and drive-link
		// lists all start with this sequence.
		yield return EnumVariables.ElementName;
		yield return EnumVariables.FirstName;
		yield return EnumVariables.LastName;
		yield return EnumVariables.User;
		yield return EnumVariables.Date;
		yield return EnumVariables.Day;
		yield return EnumVariables.Month;
		yield return EnumVariables.Year;
		yield return EnumVariables.Week;
		yield return EnumVariables.Week_WW;
		yield return EnumVariables.WeekOfTheMonth;
		yield return EnumVariables.Time;
	}

	/// <summary>
	/// Paths leave out the user fields and Week_WW, offering only the element name and date and
	/// time parts.
	/// </summary>
	public static IEnumerable<EnumVariables> GetEnumVariablesForPath()
	{
		yield return EnumVariables.ElementName;
		yield return EnumVariables.Date;
		yield return EnumVariables.Day;
		yield return EnumVariables.Month;
		yield return EnumVariables.Year;
		yield return EnumVariables.Week;
		yield return EnumVariables.WeekOfTheMonth;
		yield return EnumVariables.Time;
	}

	/// <summary>
	/// Builds on the attachment list, so it also carries FileName before the two portal link
	/// variables.
	/// </summary>
	public static IEnumerable<EnumVariables> GetEnumVariablesForLinkCenter()
	{
		foreach (var item in GetEmailAttachmentVariables())
		{
			yield return item;
		}

		yield return EnumVariables.LinkCenterBE;
		yield return EnumVariables.VersionCenterBE;
	}

	/// <summary>
	/// Builds on the messenger list, not the attachment list, so FileName is not offered for drive
	/// links.
	/// </summary>
	public static IEnumerable<EnumVariables> GetEnumVariablesForLinkDrive()
	{
		foreach (var item in GetEmailMessengerVariables())
		{
			yield return item;
		}

		yield return EnumVariables.DriveLink;
	}

	/// <summary>
	/// FileName comes first; no user fields are offered in file names.
	/// </summary>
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
