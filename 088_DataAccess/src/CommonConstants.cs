/*
 * Shared static text and byte constants for line endings, separators and empty values;
 * StringSlicer inherits from this class to reach them.
 */
namespace DataAccess
{

 internal class CommonConstants
 {
	 public static string GetNewLine()
	 {
		 return System.Environment.NewLine;
	 }
	 public static byte[] EmptyBytes = new byte[0];
	 public static char[] EmptyChars = new char[0];
	 public static string EmptyString = "";
	 public static string CarriageReturn = "\r";
	 public static string LineFeed = "\n";
	 public static string Colon = ":";
	 /// <summary>
	 /// Static initializers run in textual order, so CrLf and NewLineBytes rely on the fields
	 /// declared above them being set first.
	 /// </summary>
	 public static string CrLf = CarriageReturn + LineFeed;
	 public static byte[] CarriageReturnByte = new byte[]{13};
	 public static byte[] LineFeedByte = new byte[]{10};
	 public static byte[] SpaceByte = new byte[]{32};
	 public static byte[] TabByte = new byte[]{9};
	 public static byte[] CrLfBytes = new byte[]{13, 10};
	 public static byte[] DoubleCrLfBytes = new byte[]{13, 10, 13, 10};
	 public static string Backslash = "\\";
	 public static string NewLine = GetNewLine();
	 /// <summary>
	 /// Encoded with the default encoding that StringSlicer.GetBytes2 picks, not with a fixed
	 /// charset.
	 /// </summary>
	 public static byte[] NewLineBytes = StringSlicer.GetBytes2(NewLine);

 }

}
