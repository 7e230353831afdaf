/*
 * Caches the test file's lines in one shared instance. LoadFile reads and splits the file only
 * while lines is null, and ClearState empties the cache so the next call reads again. nextDataLine
 * marks the next directive line; Reset moves it back to zero.
 */
namespace DataAccess {

	internal sealed class TestFileState {

		internal int nextDataLine = 0;
		internal string[] lines = null;
		internal string newLine = "\r\n";
		internal string sourcePath = null;

		internal TestFileState() {
			ClearState();
		}


		internal void Reset() {
			nextDataLine = 0;
		}


		internal void ClearState() {
			Reset();
			lines = null;
			newLine = "\r\n";
			sourcePath = null;
		}


		internal void LoadFile(string path, HttpRequestConfig config) {
			// While lines is cached, a different path has no effect; callers must clear the state
			// first.
			if (lines != null) {
				return;
			}
			ClearState();
			string content;
			if (StringUtil.StartsWith(path, "base64://", true)) {
				content = StringUtil.Base64DecodeString(StringSlicer.Substring(path, 9)); // base64://
			} else {
				content = StringUtil.ReadFile(path, "utf-8");
			}
			// CRLF is kept for byte data or when present. Otherwise LF is used if the text
			// contains one, and the empty string if it has no line break.
			if (!config.IsTestFileByteData() && !content.Contains("\r\n")) {
				if (content.Contains("\n")) {
					newLine = "\n";
				} else {
					newLine = "";
				}
			}
			lines = StringUtil.SplitLines(content, false, newLine, false);
			sourcePath = path;
		}

	} // TestFileState

} // DataAccess
