/*
 * Iterator over feed items that can also be enumerated. Consumers poll HasNext, optionally with a
 * wait in milliseconds, then call Next; producers Push from a context and finish with End,
 * optionally passing an error. Queue size, overflow policy and timeout are plain int settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MelmeTro {

	///<summary>
	/// Represents an iterator for feeds
	///</summary>
	public interface MIRORELIterator : IEnumerable<MIRORELItem> {

		Boolean HasNext();
		Boolean HasNext(int waitTimeMS);

		MIRORELItem Next();

		MIRORELItem Current();

		void Push(MIRORELContext ctx);

		void End();

		void End(MIRORELException error);

		MIRORELItem GetStatus();

		Boolean IsFinished();

		int GetQueueSize();

		void SetQueueSize(int size);

		int GetOverflowPolicy();

		void SetOverflowPolicy(int overflowPolicy);

		int GetTimeout();

		void SetTimeout(int timeout);
	}
}
