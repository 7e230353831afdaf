namespace SqlFunctions
{
	/// <summary>The message table of a part of the driver, written from Localizer and its implementers: the text of a
	/// message in a culture (the message itself when the table holds none).</summary>
	internal interface IStringCombiner
	{
		string Combine(string culture, string message);
	}
}
