/*
 * A runnable unit: Exec works through the given context; Info describes it.
 */
using System;

namespace MelmeTro {
	public interface MIRORELOperation {
		String Info();
		void Exec(MIRORELContext ctx);
	}
}
