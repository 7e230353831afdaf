/*
 * Lets scripts write output, import a library under a namespace and prefix, and store items by
 * name.
 */
using System;
namespace MelmeTro {
	public interface MIRORELLanguageService {
		void Write(String data);
		void MirorelImport(String lib, String ns, String prefix);

		/// <summary>
		/// Utilities methods
		/// </summary>
		String Format(String formatter, String[] values, String[] param);
		/// <summary>
		/// The Format overloads share a formatter name and parameters, differing only in the input:
		/// raw values, an item, or a feed given as a string.
		/// </summary>
		String Format(String formatter, MIRORELItem item, String[] param);
		String Format(String formatter, String feed, String[] param);

		/// <summary>
		/// Object methods
		/// </summary>
		MIRORELItem GetItem(String name);
		void SetItem(String name, MIRORELItem item);
	}
}
