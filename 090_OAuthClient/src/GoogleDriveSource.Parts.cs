namespace OAuthClient
{
	/// <summary>
	/// GoogleDriveSource's pieces that no part holds: DriveFolderMode, how the folder to list is found (its four values are
	/// the ones InitializeFolderMode and ListFolder set and test: the id still to be found from the path, a shared drive's
	/// user, the user's own drive, the files shared with the user), and the parallel lister's names for JobQueue's
	/// events (OnStart, OnStop, OnCancel, OnTaskStart, OnTaskDone, OnTaskFailed), one line each.
	/// </summary>
	internal sealed partial class GoogleDriveSource
	{
		internal enum DriveFolderMode
		{
			FIND_FOLDER_ID,
			SHARED_DRIVE_USER,
			GOOGLE_DRIVE_USER,
			GOOGLE_DRIVE_USER_SHARED
		}

		private sealed partial class ParallelResourceLister
		{
			void IJobListener.OnQueued(ExecutionContext context) { this.OnStart(context); }

			void IJobListener.OnPaused(ExecutionContext context) { this.OnStop(context); }

			void IJobListener.OnCancelled(ExecutionContext context) { this.OnCancel(context); }

			void IJobListener.OnJobStarted(ExecutionContext context, IRowSourceNamed job) { this.OnTaskStart(context, job); }

			void IJobListener.OnJobCompleted(ExecutionContext context, IRowSourceNamed job) { this.OnTaskDone(context, job); }

			void IJobListener.OnJobFailed(ExecutionContext context, IRowSourceNamed job, System.Exception error) { this.OnTaskFailed(context, job, error); }
		}
	}
}
