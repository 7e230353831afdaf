using System;

namespace SqlFunctions
{
	internal class ConnectionPool2
	{
		/// <summary>
		/// Интервал проверки использования соединений
		/// </summary>
        private static readonly int INTERVAL = 2000;
		/// <summary>
		/// Время таймаута ожидания (мс) свободного соединения
		/// </summary>
        private static readonly int mAcquireTimeOut = 1000;
		/// <summary>
		/// Время жизни (мс) неиспользуемого соединения
		/// </summary>
        private static long mConnectionLifetime = 180000;// 3 минуты
		private static ConnectionPool2 smConnectionManager;
		private static object smLockObject = new object();
		private static System.Threading.Timer smTimer;

		static ConnectionPool2() {
            smTimer = new System.Threading.Timer(ConnectionPool2.GetInstance().SweepIdle, null, INTERVAL, INTERVAL);
		}

		public static ConnectionPool2 GetInstance() {
			if (smConnectionManager == null) {
				lock (smLockObject) {
					if (smConnectionManager == null) {
						smConnectionManager = new ConnectionPool2();
					}
				}
			}
			return smConnectionManager;
		}

		private readonly object mPoolsLockObj = new object();
		// URL + context root 
		private TypedHashtable<string, ConnectionBucket> mPools = new TypedHashtable<string, ConnectionBucket>();

		/// <summary>
		/// Конструктор
		/// </summary>
		private ConnectionPool2() {
		}

		/// <summary>
		/// Формирует ключ пула соединений
		/// </summary>
		/// <param name="pBaseUrl"></param>
		/// <param name="pContext"></param>
		/// <param name="pToken"></param>
		/// <param name="pAuthentication"></param>
		/// <returns></returns>
		public static string BuildKey(string pBaseUrl, string pContext, string pToken, string pAuthentication) {
			SqlFunctions.TextBuilder lKeyBuilder = new SqlFunctions.TextBuilder();
			lKeyBuilder.oS("U>");
			System.Uri lUri = new System.Uri(pBaseUrl);
			lKeyBuilder.oS(lUri.Scheme).oS("://").oS(lUri.Host).oS(":").oS(lUri.Port);

			if (pContext != null && pContext.Length > 0) {
				lKeyBuilder.oS("&A>").oS(pContext);
			}
			// Если есть Авторизация, то надо разделить контексты
			if (pToken != null && pToken.Length > 0) {
				lKeyBuilder.oS("&C>").oS(pToken.GetHashCode());
			}
			if (pAuthentication != null && pAuthentication.Length > 0) {
				lKeyBuilder.oS("&CS>").oS(pAuthentication.GetHashCode());
			}
			return lKeyBuilder.ToString();
		}

		private static int AUTO_INC = 0;

		public static int NextId() {
			return System.Threading.Interlocked.Increment(ref AUTO_INC);
		}

		/// <summary>
		/// Возвращает связанный с URL соединение
		/// </summary>
		/// <param name="pConnKey"></param>
		/// <returns></returns>
		public TestSession Acquire(string pConnKey, bool pFromPool) {
			TestSession lConn = null;
			if (pFromPool) {
				lConn = GetBucket(pConnKey).Take();
			} else {
				lConn = new TestSession(null, NextId());
			}
			if (lConn != null) {
				lConn.ClearTransferred();
			}
			return lConn;
		}

		/// <summary>
		/// Освобождает пул соединения, связанный с URL
		/// </summary>
		/// <param name="pConn"></param>
		public void Release(TestSession pConn) {
			string lConnKey = pConn.GetUrl();
			if (lConnKey == null || lConnKey.Length == 0) {
				pConn.CloseConnection();
				return;
			}
			GetBucket(lConnKey).Return(pConn);
		}

        public void Discard(TestSession pConn) {
			string lConnKey = pConn.GetUrl();
            if (lConnKey == null || lConnKey.Length == 0) {
				pConn.CloseConnection();
				return;
			}
			GetBucket(lConnKey).Discard(pConn);
		}

		/// <summary>
		/// Создает пул для указанного URL и настраивает его
		/// </summary>
		/// <param name="pConnKey"></param>
		/// <returns></returns>
		private ConnectionBucket GetBucket(string pConnKey) {
			lock (mPoolsLockObj) {
				if (mPools.ContainsKey(pConnKey)) {
					return mPools.Get(pConnKey);
				} else {
					ConnectionBucket lpPoolForUrl = new ConnectionBucket(pConnKey, mConnectionLifetime, mAcquireTimeOut);
					mPools.Put(pConnKey, lpPoolForUrl);
					return lpPoolForUrl;
				}
			}
		}

		public void SweepIdle(object state) {
			lock (mPoolsLockObj) {
				if (mPools.Count == 0) {
					return;
				}
				foreach (SqlFunctions.ConnectionBucket it in mPools.Values) {
					it.EvictIdle();
				}
			}
		}
	}
}
