/*
 * Exposes an operation run in the background as a sequence of rows. Each constructor builds one
 * MirorelIterator, whose worker thread runs the operation and queues every record it produces, and
 * the public methods forward straight to that iterator. Enumeration, direct ReadItem calls and
 * FillFrom all draw from that single queue, so a row taken by one of them is gone for the others.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SqlFunctions
{
	/// <summary>Enumerable wrapper around an MIRORELIterator.</summary>
	internal sealed partial class MirorelEnumerable : DisposableResource, System.Collections.Generic.IEnumerable<DataRow2>
	{
		private MirorelIterator iterator;

		/// <summary>
		/// Passes no input table, no feed and start=false, so the operation starts only on the
		/// first wait, read or MoveNext.
		/// </summary>
		public MirorelEnumerable(OperationContext owner, string name, DataRow2 item)
		{
			iterator = MirorelIterator.Create(owner, name, item, null, null, false);
		}

		public MirorelEnumerable(OperationContext owner, OperationBase operation, DataRow2 item)
		{
			iterator = MirorelIterator.Create(owner, operation, item, null, null, false);
		}

		public int GetQueueSize()
		{
			return iterator.GetQueueSize();
		}

		public void SetQueueSize(int size)
		{
			iterator.SetQueueSize(size);
		}

		public int GetOverflowPolicy()
		{
			return iterator.GetOverflowPolicy();
		}

		public void SetOverflowPolicy(int policy)
		{
			iterator.SetOverflowPolicy(policy);
		}

		public int GetTimeout()
		{
			return iterator.GetTimeout();
		}

		/// <param name="seconds"> The timeout in seconds. </param>
		public void SetTimeout(int seconds)
		{
			iterator.SetTimeout(seconds);
		}

		public bool TryWaitAny()
		{
			// -1 waits with no deadline until a row is queued or the operation ends.
			return iterator.TryWait(-1);
		}

		public bool TryWaitFor(int timeout)
		{
			return iterator.TryWait(timeout);
		}

		public DataRow2 ReadItem()
		{
			return iterator.ReadItem();
		}

		public DataRow2 ReadNextItem()
		{
			return iterator.ReadNextItem();
		}

		public void FillFrom(ConnectionProperties connection)
		{
			iterator.FillFrom(connection);
		}

		public void Stop()
		{
			iterator.Stop((ProviderException) null);
		}

		public void StopWithError(ProviderException ex)
		{
			iterator.Stop(ex);
		}

		public DataRow2 GetStatus()
		{
			return iterator.GetStatus();
		}

		public bool IsFinished()
		{
			return iterator.IsFinished();
		}

		/// <summary>
		/// Every call returns a new enumerator over the same iterator, so enumerators have no
		/// position of their own.
		/// </summary>
		public System.Collections.Generic.IEnumerator<DataRow2> GetEnumerator()
		{
			return new MirorelEnumerable.MirorelEnumerator(iterator);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public sealed class MirorelEnumerator : System.Collections.Generic.IEnumerator<DataRow2>, System.Collections.IEnumerator, System.IDisposable
		{
			private MirorelIterator iterator;

			private DataRow2 current;

			public MirorelEnumerator(MirorelIterator source)
			{
				iterator = source;
			}

			/// <summary>
			/// Disposing an enumerator, as a foreach loop does on exit, stops the shared iterator,
			/// so breaking out early cancels the operation. A ProviderException from stopping is
			/// ignored.
			/// </summary>
			public void Dispose()
			{
				try
				{
					iterator.Stop((ProviderException) null);
				}
				catch (ProviderException)
				{
				}
			}

			public bool MoveNext()
			{
				// TryWait is also true when the head of the queue is an error the operation
				// queued. ReadItem then throws it rather than the loop ending quietly.
				if (iterator.TryWait(-1))
				{
					current = iterator.ReadItem();
					return true;
				}
				// Current is null once the sequence is exhausted.
				current = null;
				return false;
			}

			public void Reset()
			{
				throw new ProviderException("mirorel:iterator", "Reset is not supported.");
			}

			public DataRow2 Current
			{
				get
				{
					return current;
				}
			}

			object System.Collections.IEnumerator.Current
			{
				get
				{
					return current;
				}
			}
		}
	}
}
