using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>
	/// Пул соединений конкретного потребителя
	/// </summary>
	internal sealed class ConnectionBucket
	{
		private string mUrl;
		private long mMaxLifetime;
		private int mMaxSize;
		private int mCurrentPoolSizeForType;
		private int mCurrentQueueSize;

		/// <summary>
		/// Семафор для доступа к пулу соединений
		/// </summary>
		private System.Threading.Semaphore mConsumerSemaphore;

		public ConnectionBucket(string pURL, long pMaxLifetime, int pMaxSize) {
			mUrl = pURL;
			mMaxLifetime = pMaxLifetime;
			mMaxSize = pMaxSize;
			mCurrentPoolSizeForType = 0;
			mCurrentQueueSize = 0;
			mConsumerSemaphore = new System.Threading.Semaphore(0, pMaxSize);
			mAcquireTimeOut = 1000;
		}

		/// <summary>
		/// Возвращает URL для пула
		/// </summary>
		/// <returns></returns>
		public string GetKey() {
			return mUrl;
		}

		/// <summary>
		///  Заимствует соединение из пула
		/// </summary>
		/// <returns> возвращает соединение</returns>
		public TestSession Take() {
			TestSession lConn = null;

			if (mCurrentPoolSizeForType == 0 && mCurrentQueueSize < mMaxSize) {
				lConn = CreateConnection();
			}

			if (lConn == null) {
				lConn = WaitForConnection(mAcquireTimeOut);
			}

			// если не валидно
			if (lConn != null && !lConn.IsReady()) {
				Destroy(lConn);
				lConn = null;
			}

			if (lConn == null && mCurrentQueueSize < mMaxSize) {
				lConn = CreateConnection();
			}

			return lConn;
		}

        public void Return(TestSession pConn) {
			ReturnToQueue(pConn, true);
		}

		/// <summary>
		/// Освобождает соединение
		/// </summary>
		/// <param name="pConn"></param>
        public void Discard(TestSession pConn) {
			Destroy(pConn);
		}

		/// <summary>
		/// Проверяет есть ли пропущеные соединения.
		/// если да, то проверяет валидность соединения, если не валидно то уничтожаем, иначе 
		/// помещаем обратно в очередь
		/// </summary>
		public void EvictIdle() {
			for (int lCount = mCurrentPoolSizeForType, i = 0; i < lCount; i++) {
				if (mCurrentPoolSizeForType > 0) {
					try {
						TestSession lConn = WaitForConnection(1);
						if (lConn != null) {
							if (!lConn.IsReady() || lConn.GetTransferredData() < SqlFunctions.SystemHelpers.NowUnixMillis()) {
								Destroy(lConn);
							} else {
								ReturnToQueue(lConn, false);
							}
						}
					} catch (System.Exception) {
					}
				} else {
					break;
				}
			}
		}

		/// <summary>
		/// Освобождает  соединение
		/// </summary>
		/// <param name="pConn"></param>
		/// <param name="pBusyCase">true - если освобождаем и помещаем в очередь, false - если проверяем время жизни</param>
		private void ReturnToQueue(TestSession pConn, bool pBusyCase) {
			string lBaseUrl = pConn.GetHeaders();
			string lToken = pConn.GetBody();
			string lAuthentication = pConn.GetErrors();

			long lEndLifeTime = pBusyCase ? SqlFunctions.SystemHelpers.NowUnixMillis() + mMaxLifetime : -1;
			if (!pConn.IsReady()) {
				Destroy(pConn);
				return;
			}
			pConn.SetFlagged();
			pConn.Reset(lEndLifeTime);
			// для таблиц, которые присылают плохой URL на сооружение выдает ошибку Invalid URL
			bool lConnValid = true;
			try {
				string lService = ConnectionPool2.BuildKey(lBaseUrl, null, null, null);
				if (!SqlFunctions.StringUtil2.w(mUrl, lService, true)) {
					lConnValid = false;
				}
			} catch (System.Exception) {
				lConnValid = false;
			}
			if (!lConnValid) {
				Destroy(pConn);
				return;
			}
			lock (mConnQueue) {
				pConn.AddHeader(lToken);
				pConn.AddParameter(lAuthentication);
				pConn.SetBody(lBaseUrl);
				mConnQueue.Enqueue(pConn);
				System.Threading.Interlocked.Increment(ref mCurrentPoolSizeForType);
				mConsumerSemaphore.Release();
			}
		}

		/// <summary>
		/// Ожидает запрошенное количество времени для получения соединения.Если за указанное время не
		/// удается получить соединение - возвращает <code>null</code>.
		/// </summary>
		/// <param name="pTimeout">таймаут</param>
		/// <returns> соединение</returns>
		private TestSession WaitForConnection(int pTimeout) {
			bool lIsAcquired = false;
			TestSession lTempConn = null;
			long lEndTime = pTimeout + SqlFunctions.SystemHelpers.NowUnixMillis();
			while (pTimeout <= 0 || (pTimeout > 0 && lEndTime > SqlFunctions.SystemHelpers.NowUnixMillis())) {
				try {
					if (pTimeout <= 0) {
						lIsAcquired = mConsumerSemaphore.WaitOne(20);
					} else {
						lIsAcquired = mConsumerSemaphore.WaitOne(pTimeout);
					}
					if (lIsAcquired) {
						break;
					}
				} catch (System.Threading.ThreadInterruptedException) {
				}
			}
			if (lIsAcquired) {
				lock (mConnQueue) {
					System.Threading.Interlocked.Decrement(ref mCurrentPoolSizeForType);
					lTempConn = mConnQueue.Dequeue();
				}
			}
			return lTempConn;
		}

		/// <summary>
		/// Освободить соединение
		/// </summary>
		/// <param name="pConn"></param>
		private void Destroy(TestSession pConn) {
			System.Threading.Interlocked.Decrement(ref mCurrentQueueSize);
			pConn.CloseConnection();
		}

		/// <summary>
		/// Создает новое соединение
		/// </summary>
		/// <returns></returns>
		private TestSession CreateConnection() {
			System.Threading.Interlocked.Increment(ref mCurrentQueueSize);
			return new TestSession(GetKey(), ConnectionPool2.NextId());
		}

		private readonly System.Collections.Generic.Queue<TestSession> mConnQueue = new System.Collections.Generic.Queue<TestSession>();
		/// <summary>
		/// Время таймаута ожидания (мс) свободного соединения
		/// </summary>
		private int mAcquireTimeOut;
   }
}
