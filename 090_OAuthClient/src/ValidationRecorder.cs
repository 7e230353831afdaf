/*
 * Records HTTP exchanges as entries appended to the test file named in TestOptions. Response bytes
 * gather in the options' Output buffer through ForwardData; ValidateExchange then copies headers
 * and the request body into the options and calls WriteTestEntry, while SendVerifierRequest fills
 * them itself and writes one POST entry. Each entry is a line of " | "-separated fields, some
 * holding line ranges, followed by the sections those ranges count. Responses may instead be saved
 * as separate files, matched by SHA-1 through a static cache.
 */
namespace OAuthClient
{

	using System;
	using System.IO;
	using MIRORELException = MelmeTro.MIRORELException;

	internal class ValidationRecorder
	{

		/// <summary>
		/// Both configures the entries and carries per-exchange state: headers, request body and
		/// the Output buffer are written into it before each entry.
		/// </summary>
		private readonly TestOptions obj;
		/// <summary>
		/// Set by Interrupt and cleared after ValidateExchange writes, so the Interrupted field
		/// marks only the next entry from this instance.
		/// </summary>
		private bool isInterrupted;

		public ValidationRecorder(TestOptions paramOptions)
		{
			this.obj = paramOptions;
		}

		/// <summary>
		/// The JSON body replaces Output, so it is recorded as response lines; the fixed header
		/// line becomes the request headers, and the first argument is the URL.
		/// </summary>
		public static void SendVerifierRequest(TestOptions paramOptions, string paramString1, string paramString2, string paramString3, int paramInt)
		{
			paramOptions.t = "User-Agent: EvdeFen Data Provider Engine - www.evdefen.example - Accepts: gzip";

			string str = string.Concat("{\r\n  \"verifier\": \"", paramString2, "\",\r\n  \"localhost\": \"", paramString3, "\",\r\n  \"localport\": ", paramInt, "\r\n}");

			paramOptions.Output = new ByteBuffer2(str);

			(new ValidationRecorder(paramOptions)).WriteTestEntry(paramString1, "POST", "Status 200", "application/json");
		}

		public void Interrupt()
		{
			isInterrupted = true;
		}

		/// <summary>
		/// Only chunks whose first argument is 1 are appended to Output; a MIRORELException during
		/// the append drops that chunk.
		/// </summary>
		public void ForwardData(int paramInt1, byte[] paramArrayOfByte, int paramInt2, int paramInt3)
		{
			if (paramInt1 == 1)
			{

				try
				{

					obj.Output.AppendRange(paramArrayOfByte, paramInt2, paramInt3);
				}
				catch (MIRORELException )
				{
				}
			}
		}

		public void ValidateExchange(HttpExchange paramExchange, HttpRequestSettings paramSettings, string paramString1, int paramInt, string paramString2)
		{

			// Only an int argument of 1 records an entry; other values change nothing.
			if (paramInt == 1)
			{
				string str1 = paramExchange.re("SentHeaders");
				string str2 = paramExchange.EX();

				// When LineSeparator is not \r\n, both header blocks go through JE with that pair
				// so later line counts split on LineSeparator.
				if (!obj.LineSeparator.Equals("\r\n"))
				{
					str1 = StringUtil2.JE(str1, "\r\n", obj.LineSeparator);
					str2 = StringUtil2.JE(str2, "\r\n", obj.LineSeparator);
				}
				string str3 = paramExchange.t();

				obj.t = str1.Trim();
				obj.ReservedSettingTwo = str2.Trim();
				// These flags only ever turn on: once IsTextContentType returns false, later
				// exchanges on the same options are still encoded.
				obj.EncodeRequest = obj.EncodeRequest || !paramSettings.IsTextContentType(str3);
				obj.EncodeResponse = obj.EncodeResponse || !paramSettings.IsTextContentType(paramString2);

				try
				{

					if (obj.EncodeRequest)
					{
						obj.ReservedSetting = StringUtil2.EL(paramExchange.Ec());
					}
					else
					{

						obj.ReservedSetting = StringUtil2.uy(paramExchange.Ec(), paramString1);
					}
				}
				catch (MIRORELException )
				{
				}

				WriteTestEntry(paramSettings.GetUrl(), paramExchange.F(), paramExchange.EE(), str3);

				isInterrupted = false;
			}
		}

		/// <summary>
		/// Builds a header line of fields joined by " | " and a body of sections, each followed by
		/// a blank line. i is the last line used and j the latest range end; each section starts
		/// two past the previous end. Example: if LN yields 3 pieces for the headers they get 2,4,
		/// and two request-line pieces then get 6,7.
		/// </summary>
		private void WriteTestEntry(string paramString1, string paramString2, string paramString3, string paramString4)
		{
			// A true OptionalFlag suppresses both request sections, a true OptionalFlagTwo both
			// response sections; null counts as false.
			bool? bool1 = obj.OptionalFlag;
			bool? bool2 = obj.OptionalFlagTwo;
			TextBuilder2 localBuilder1 = new TextBuilder2();

			int i = 0;
			int j = i;

			TextBuilder2 localBuilder2 = new TextBuilder2();
			if (obj.ValidateHttpMethod)
			{
				localBuilder1.nwd("ValidateHTTPMethod=").nwd(paramString2.ToUpper());
			}

			if (obj.CheckRequestHeaders)
			{
				if (!(bool1 != null && ((bool)bool1) == true))
				{

					i += 2;

					int k = StringUtil2.LN(obj.t, obj.LineSeparator).Length;

					if (localBuilder1.t() > 0)
					{
						localBuilder1.nwd(" | ");
					}
					j = i + k - 1;

					localBuilder1.nwd("RequestHeaders=").nwd(i).nwd(",").nwd(j);

					i = j;

					localBuilder2.nwd(obj.t).nwd(obj.LineSeparator);
					AppendLineSeparator(obj, localBuilder2);
				}
			}

			bool requestLinesWritten = false;
			if (obj.CompareRequestLines)
			{
				if (!StringUtil2.Tk(obj.ReservedSetting))
				{
					if (!(bool1 != null && ((bool)bool1) == true))
					{

						i += 2;

						int k = StringUtil2.LN(obj.ReservedSetting, obj.LineSeparator).Length;

						if (localBuilder1.t() > 0)
						{
							localBuilder1.nwd(" | ");
						}
						j = i + k - 1;

						localBuilder1.nwd("RequestLines=").nwd(i).nwd(",").nwd(j);

						i = j;

						// A form-urlencoded content type wins; otherwise a trimmed body starting
						// with < is XML, with { or [ it is JSON, else TEXT.
						string str1 = "TEXT";
						string str2 = obj.ReservedSetting.Trim();

						if (StringUtil2.kC(paramString4, "application/x-www-form-urlencoded"))
						{
							str1 = "URL";
						}
						else if (str2.StartsWith("<"))
						{
							str1 = "XML";
						}
						else if (str2.StartsWith("{") || str2.StartsWith("["))
						{
							str1 = "JSON";
						}

						localBuilder1.nwd(" | ").nwd("ValidateRequest=").nwd(str1);

						if (obj.EncodeRequest)
						{
							if (localBuilder1.t() > 0)
							{
								localBuilder1.nwd(" | ");
							}

							localBuilder1.nwd("EncodeRequest");
						}

						localBuilder2.nwd(str2.Trim()).nwd(obj.LineSeparator);
						AppendLineSeparator(obj, localBuilder2);
						requestLinesWritten = true;
					}
				}
			}
			if (!requestLinesWritten)
			{
				if (localBuilder1.t() > 1)
				{
					localBuilder1.nwd(" | ");
				}
				localBuilder1.nwd("RequestLines=-1,-1");
			}

			if (obj.CheckStatusCode)
			{
				// The code is the second element EY returns, as 200 from "Status 200"; fewer than
				// two elements add no field.
				string[] arrayOfString = StringUtil2.EY(paramString3, true, " ");

				if (arrayOfString.Length >= 2)
				{
					if (localBuilder1.t() > 0)
					{
						localBuilder1.nwd(" | ");
					}
					localBuilder1.nwd("StatusCode=").nwd(arrayOfString[1]);
				}
			}

			if (obj.CheckResponseHeaders)
			{
				if (!StringUtil2.Tk(obj.ReservedSettingTwo))
				{
					if (!(bool2 != null && ((bool)bool2) == true))
					{

						i += 2;

						int k = StringUtil2.LN(obj.ReservedSettingTwo, obj.LineSeparator).Length;

						if (localBuilder1.t() > 0)
						{
							localBuilder1.nwd(" | ");
						}
						j = i + k - 1;

						localBuilder1.nwd("ResponseHeaders=").nwd(i).nwd(",").nwd(j);

						i = j;

						localBuilder2.nwd(obj.ReservedSettingTwo).nwd(obj.LineSeparator);
						AppendLineSeparator(obj, localBuilder2);
					}
				}
			}

			if (obj.CompareResponseLines)
			{
				if (!(bool2 != null && ((bool)bool2) == true))
				{
					j = AppendResponseLines(localBuilder1, localBuilder2, i);
				}
			}

			if (obj.IgnoreOrder)
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				localBuilder1.nwd("IgnoreOrder");
			}

			if (obj.ValidateRequestHeaders)
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				localBuilder1.nwd("ValidateRequestHeaders");
			}

			if (obj.CaseInsensitive)
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				localBuilder1.nwd("CaseInsensitive");
			}

			if (obj.ResetConnection)
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				localBuilder1.nwd("RessetConnection");
			}

			if (obj.Interrupted && isInterrupted)
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				localBuilder1.nwd("Interrupted");
			}

			if (obj.ValidateUrl)
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				// Pipes in the URL go through JE with %7C so they are not read as field
				// separators.
				localBuilder1.nwd("ValidateURL=").nwd(StringUtil2.JE(paramString1, "|", "%7C"));
			}

			if (!StringUtil2.Tk(obj.SkipUrlParameters))
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				localBuilder1.nwd("SkipURLParameters=").nwd(obj.SkipUrlParameters);
			}

			if (!StringUtil2.Tk(obj.SkipRequestElements))
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				localBuilder1.nwd("SkipRequestElements=").nwd(obj.SkipRequestElements);
			}

			if (!StringUtil2.Tk(obj.SkipHeaders))
			{
				if (localBuilder1.t() > 0)
				{
					localBuilder1.nwd(" | ");
				}

				localBuilder1.nwd("SkipHeaders=").nwd(obj.SkipHeaders);
			}

			if (localBuilder1.t() > 0)
			{
				localBuilder1.nwd(" | ");
			}

			// NextData is three past the last range end; with no sections j is still 0, giving 3.
			localBuilder1.nwd("NextData=").nwd(j + 3);

			localBuilder1.nwd(obj.LineSeparator);
			try
			{

				StringUtil2.u(localBuilder1.ToString(), obj.HttpTestFile, true);

				StringUtil2.u(localBuilder2.ToString(), obj.HttpTestFile, true);
			}
			catch (MIRORELException )
			{
			}
		}

		/// <summary>
		/// Drains Output and records the response either as a StreamResponse file reference, which
		/// takes no line range, or as inline lines. Returns the new range end for inline lines,
		/// otherwise paramInt unchanged.
		/// </summary>
		private int AppendResponseLines(TextBuilder2 paramBuilder1, TextBuilder2 paramBuilder2, int paramInt)
		{

			byte[] arrayOfByte = obj.Output.ToArray();

			obj.Output.Reset();

			if (arrayOfByte.Length == 0)
			{

				if (paramBuilder1.t() > 0)
				{
					paramBuilder1.nwd(" | ");
				}
				paramBuilder1.nwd("ResponseLines=-1,-1");

				return paramInt;
			}

			if (obj.EncodeResponse)
			{
				if (paramBuilder1.t() > 0)
				{
					paramBuilder1.nwd(" | ");
				}

				paramBuilder1.nwd("EncodeResponse");
			}
			try
			{
				// When Tk returns false for TestName, the response goes to a .txt file under it,
				// reusing any file with the same SHA-1; an exception here falls back to inline
				// text.
				if (!StringUtil2.Tk(obj.TestName))
				{
					if (!StringUtil2.cA(obj.TestName))
					{
						StringUtil2.cd(obj.TestName);
					}

					string str1 = FindResponseFile(arrayOfByte);
					string str2;

					if (str1 == null)
					{

						string str3 = StringUtil2.cw(obj.HttpTestFile) + "-" + StringUtil2.q() + ".txt";

						str1 = StringUtil2.V(obj.TestName, str3);
						WriteResponseFile(str1, arrayOfByte);

						byte[] arrayOfByte1 = StringUtil2.uW("SHA-1", arrayOfByte);

						// Caching the new file lets later identical responses skip the file scan.
						lock (responseFiles)
						{
							responseFiles.S(StringUtil2.EL(arrayOfByte1), str1);
						}
					}
					str2 = StringUtil2.kk(str1, StringUtil2.cE(obj.HttpTestFile));

					if (paramBuilder1.t() > 0)
					{
						paramBuilder1.nwd(" | ");
					}
					paramBuilder1.nwd("StreamResponse=").nwd(str2);

					return paramInt;
				}
			}
			catch (Exception )
			{
			}

			string str4 = "";
			if (obj.EncodeResponse)
			{

				try
				{

					str4 = StringUtil2.EL(arrayOfByte);
				}
				catch (MIRORELException )
				{
				}
			}
			else
			{

				str4 = StringUtil2.wq(arrayOfByte);
			}
			// Whitespace-only text, including the empty string left by an encoding failure,
			// records -1,-1.
			if (!str4.Trim().Equals(""))
			{

				paramInt += 2;

				// Bare \n becomes \r\n before counting, so "a\nb\r\n" becomes "a\r\nb\r\n"; the
				// lookbehind keeps existing pairs intact.
				str4 = StringUtil2.EL(str4, "(?<!\\r)\\n", "\r\n");

				int i = StringUtil2.LN(str4, obj.LineSeparator).Length;

				if (paramBuilder1.t() > 0)
				{
					paramBuilder1.nwd(" | ");
				}
				int j = paramInt + i - 1;

				paramBuilder1.nwd("ResponseLines=").nwd(paramInt).nwd(",").nwd(j);

				paramBuilder2.nwd(str4.Trim()).nwd(obj.LineSeparator);
				AppendLineSeparator(obj, paramBuilder2);

				return j;
			}

			if (paramBuilder1.t() > 0)
			{
				paramBuilder1.nwd(" | ");
			}

			paramBuilder1.nwd("ResponseLines=-1,-1");

			return paramInt;
		}

		/// <summary>
		/// Returns a stored file path with the same SHA-1, or null. The cache is checked first;
		/// otherwise each file P returns for *.txt is hashed, cached and compared until the first
		/// match, so files scanned earlier stay cached.
		/// </summary>
		private string FindResponseFile(byte[] paramArrayOfByte)
		{
			byte[] arrayOfByte = StringUtil2.uW("SHA-1", paramArrayOfByte);
			string str1 = StringUtil2.EL(arrayOfByte);

			lock (responseFiles)
			{
				if (responseFiles.ContainsKey(str1))
				{
					return responseFiles.N(str1);
				}
			}
			Stream localInputStream = null;
			foreach (string str2 in StringUtil2.P(obj.TestName, "*.txt"))
			{
				try
				{

					localInputStream = File.Open(str2, FileMode.Open, FileAccess.Read, FileShare.Read);


					byte[] arrayOfByte1 = StringUtil2.uS("SHA-1", (BinaryValue)localInputStream);

					lock (responseFiles)
					{
						responseFiles.S(StringUtil2.EL(arrayOfByte1), str2);
					}
					if (StringUtil2.Ef(arrayOfByte1, arrayOfByte))
					{
						return str2;
					}
				}
				finally
				{
					// Clearing the reference keeps a failed open on the next file from closing
					// this stream a second time.
					if (localInputStream != null)
					{
						localInputStream.Close();
						localInputStream = null;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Creates or overwrites the file, closing the stream even when the write fails.
		/// </summary>
		private void WriteResponseFile(string paramString, byte[] paramArrayOfByte)
		{

			Stream localOutputStream = null;
			try
			{
				localOutputStream = File.Create(paramString);
				localOutputStream.Write(paramArrayOfByte, 0, paramArrayOfByte.Length);
			}
			finally
			{
				if (localOutputStream != null)
				{

					localOutputStream.Close();
				}
			}
		}

		/// <summary>
		/// Adds a second separator after a section's own, giving the blank line that the two-line
		/// step skips.
		/// </summary>
		private static void AppendLineSeparator(TestOptions paramOptions, TextBuilder2 paramBuilder)
		{
			paramBuilder.nwd(paramOptions.LineSeparator);
		}

		/// <summary>
		/// Hash-to-path cache shared by every recorder; each access locks on it.
		/// </summary>
		private static VariableDictionary<string, string> responseFiles = new VariableDictionary<string, string>();
	}

}
