using System;

namespace DataAccess {
	internal partial class ImapClient {
		static internal int ParseInt(String value) {
			try {
				return int.Parse(value);
			} catch (Exception) {
				return 0;
			}
		}
	}
}
