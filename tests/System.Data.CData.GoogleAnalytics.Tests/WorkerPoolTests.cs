using System.Collections.Concurrent;
using System.Threading;
using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>The driver's worker pool: queued statements run on its threads, a failing one is told to the observer.</summary>
	public class WorkerPoolTests
	{
		private sealed class Statement : IStatementVisitor
		{
			private readonly string text;
			private readonly ConcurrentBag<string> ran;
			public Statement(string text, ConcurrentBag<string> ran) { this.text = text; this.ran = ran; }
			public string GetStatementText() { return text; }
			public void VisitStatement(IContext context)
			{
				if (text == "fail") throw new InvalidOperationException("fail");
				ran.Add(text);
			}
		}

		private sealed class Observer : ITransactionObserver
		{
			public readonly ConcurrentBag<string> Failed = new ConcurrentBag<string>();
			public void OnBegin(IContext context) { }
			public void OnCommit(IContext context) { }
			public void OnRollback(IContext context) { }
			public void OnStatementStart(IContext context, IStatementVisitor statement) { }
			public void OnStatementEnd(IContext context, IStatementVisitor statement) { }
			public void OnStatementFailed(IContext context, IStatementVisitor statement, Exception exception) { Failed.Add(statement.GetStatementText()); }
		}

		[Fact]
		public void QueuedStatementsRunAndAFailureGoesToTheObserver()
		{
			ConcurrentBag<string> ran = new ConcurrentBag<string>();
			Observer observer = new Observer();
			WorkerPool pool = new WorkerPool(observer, 2);
			foreach (string text in new[] { "a", "fail", "b", "c" }) pool.Enqueue(new Statement(text, ran));

			for (int i = 0; i < 200 && (ran.Count < 3 || observer.Failed.Count < 1); i++) Thread.Sleep(10);
			pool.Shutdown();

			Assert.Equal(new[] { "a", "b", "c" }, ran.OrderBy(x => x).ToArray());
			Assert.Equal(new[] { "fail" }, observer.Failed.ToArray());
		}
	}
}
