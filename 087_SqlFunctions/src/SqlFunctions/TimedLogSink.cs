/*
 * Passes result callbacks on to a RequestExecutor and stops the transfer once a deadline passes.
 * SetDeadline stores an end time in the same millisecond units as SystemHelpers.NowUnixMillis.
 * Most callbacks call CheckTimeout after passing the data on. The warning, notice, blob and
 * details callbacks only pass data on, and Reset checks only when its count is zero.
 */
namespace SqlFunctions
{
	internal class TimedLogSink: SqlFunctions.ResultListener
	{
		private RequestExecutor mTable;
		/// <summary>
		/// -1 means no deadline; the constructor starts with it, so CheckTimeout returns at once
		/// until SetDeadline is called.
		/// </summary>
		private long mMaxTime;
		private bool mMaxTimeOutPassed;

        public TimedLogSink(RequestExecutor pTable) {
			mTable = pTable;
			mMaxTime = -1;
		}

		/// <summary>
		/// Устанавливает время окончания получения данных по таймауту
		/// </summary>
		/// <param name="pEndTime"></param>
		public void SetDeadline(long pEndTime) {
			mMaxTime = pEndTime;
		}

		/// <summary>
		/// Возвращает значение, указывающее, истекло ли время таймаута
		/// </summary>
		/// <returns></returns>
		public bool IsExpired() {
			return mMaxTimeOutPassed;
		}

		/// <summary>
		/// Проверяет, не пора ли вырубать получение данных по таймауту
		/// </summary>
		private void CheckTimeout() {
			// The flag makes the executor be disposed at most once; later callbacks still pass
			// data on but skip the time check.
			if (mMaxTime == -1 || mMaxTimeOutPassed) {
				return;
			}
			// The check fires when the clock equals the deadline: with an end time of 10000 and a
			// clock reading of 10000, the flag is set.
			if (SqlFunctions.SystemHelpers.NowUnixMillis() >= mMaxTime) {
				mMaxTimeOutPassed = true;
				mTable.Dispose();
			}
		}

		public void Append(int pCol, string pVal) {
			mTable.OnStatus(pCol, pVal);
			CheckTimeout();
		}

		public void AppendAt(string pRowN, int pCol, string pVal) {
			mTable.OnProgress(pRowN, pCol, pVal);
			CheckTimeout();
		}

		public void AddWarning(int pRowN, string pVal) {
			mTable.OnWarning(pRowN, pVal);
		}

		public void AddNotice(int pRowN, string pVal) {
			mTable.OnErrorStatus(pRowN, pVal);
		}

		public void AddText(string pRowN, string pMessage) {
			mTable.OnHeaderReceived(pRowN, pMessage);
			CheckTimeout();
		}

		public void AddFlags(string pRowN, bool[] pResult) {
			mTable.OnRedirectCheck(pRowN, pResult);
			CheckTimeout();
		}

		public void AddRecord(string pRowN, string pProjection, string pEncodedProjection, string pSearch, string pEncodedSearch, bool pIsExpand) {
			mTable.OnCookieReceived(pRowN, pProjection, pEncodedProjection, pSearch, pEncodedSearch, pIsExpand);
			CheckTimeout();
		}

		public void AddCode(string pRowN, int pCode, string pMessage) {
			mTable.OnAuthResponse(pRowN, pCode, pMessage);
			CheckTimeout();
		}

		public void AddCount(int pEstimatedCnt) {
			mTable.OnRequestSent(pEstimatedCnt);
			CheckTimeout();
		}

		public void Reset(int pCnt) {
			mTable.OnRequestFinished(pCnt);
			if (pCnt == 0) {
				CheckTimeout();
			}
		}

		public void AddBinary(int pCol, long pRowN, int pDataType, byte[] pData) {
			mTable.OnPayloadReceived(pCol, pRowN, pDataType, pData);
			CheckTimeout();
		}

		public void AddName(string pBaseUrl) {
			mTable.OnMessage(pBaseUrl);
			CheckTimeout();
		}

		public void WriteBlob(byte[] pStreamName, string pBlockId, string pType, string pOffset, bool[] pIsLast) {
			mTable.OnBodyStored(pStreamName, pBlockId, pType, pOffset, pIsLast);
		}

		public void AddDetails(int pFile, string pFileName, string pFileUrl) {
			mTable.OnKerberosEvent(pFile, pFileName, pFileUrl);
		}
	}
}
