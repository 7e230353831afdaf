/*
 * Plain holder for flashback switches and paging settings, with no behaviour.
 */
namespace DataAccess {
	internal class FlashbackOptions {

		public bool IsEnabled;
		public PageWindow SyncSettings;
		public bool IncludeDeleted;
		public bool IncludeOperation;
		public bool IncludeVersion;
	}
}
