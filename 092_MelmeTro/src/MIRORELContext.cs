/*
 * Declares the execution context handed to operations through MIRORELOperation.Exec. It gives
 * access to the input, output and meta items, indexed attribute reads and writes, and item
 * creation and pushing. It also offers synchronous and asynchronous calls to other feeds by name
 * or by operation object, feed results as item arrays or iterators, and a name-keyed object store.
 */
using System;

namespace MelmeTro {

	///<summary>
	/// General context of the current execution
	/// Gives general information to the service method like
	/// input attributes, output attributes, item, etc.
	///</summary>
	public interface MIRORELContext {

		MIRORELItem GetInputItem();

		MIRORELItem GetOutputItem();

		MIRORELItem GetMetaItem();

		int GetInputCount(String attr);

		String GetInput(String attr);

		/// <summary>
		/// Index picks one position of an input attribute that may hold several values;
		/// GetInputCount reports how many positions exist.
		/// </summary>
		String GetInput(String attr, int index);

		void SetOutput(String attr, String value);

		void SetOutput(String attr, String value, int index);

		void Clear(String prefix);

		///<summary>
		/// Create a new item
		///</summary>
		///<return>The new created item</return>
		MIRORELItem CreateItem();

		///<summary>
		///Push the item immediately, no need to return it
		///</summary>
		void PushItem();

		void PushItem(String title, String description);

		String MapPath(String path);

		/// <summary>
		/// Call overloads add optional arguments in a fixed order (input item, callback, output
		/// item, meta item), and CallAsync repeats the same pattern.
		/// </summary>
		void Call(String feed);

		void Call(String feed, MIRORELItem inputItem);

		void Call(String feed, MIRORELItem inputItem, MIRORELCallback cb);

		void Call(String feed, MIRORELItem inputItem, MIRORELCallback cb,
		          MIRORELItem outputItem);

		void Call(String feed, MIRORELItem inputItem, MIRORELCallback cb,
		          MIRORELItem outputItem, MIRORELItem metaItem);

		void CallAsync(String feed);

		void CallAsync(String feed, MIRORELItem inputItem);

		void CallAsync(String feed, MIRORELItem inputItem, MIRORELCallback cb);

		void CallAsync(String feed, MIRORELItem inputItem, MIRORELCallback cb,
		               MIRORELItem outputItem);

		void CallAsync(String feed, MIRORELItem inputItem, MIRORELCallback cb,
		               MIRORELItem outputItem, MIRORELItem metaItem);

		/// <summary>
		/// GetFeed returns a whole array of result items, whereas Iterate below takes the same feed
		/// and input and returns a MIRORELIterator instead.
		/// </summary>
		MIRORELItem[] GetFeed(String url, MIRORELItem inputItem);

		MIRORELItem[] GetFeed(String url, MIRORELItem inputItem, MIRORELItem metaItem);

		Object GetService(String name);

		/// <summary>
		/// These operation-object overloads mirror the string-named Call overloads but stop at the
		/// output item, with no meta item parameter.
		/// </summary>
		void Call(MIRORELOperation feed);

		void Call(MIRORELOperation feed, MIRORELItem inputItem);

		void Call(MIRORELOperation feed, MIRORELItem inputItem, MIRORELCallback cb);

		void Call(MIRORELOperation feed, MIRORELItem inputItem, MIRORELCallback cb,
		          MIRORELItem outputItem);

		MIRORELItem[] GetFeed(MIRORELOperation feed, MIRORELItem inputItem);

		MIRORELItem[] GetFeed(MIRORELOperation feed, MIRORELItem inputItem, MIRORELItem metaItem);

		/// <summary>
		/// GetObject and SetObject keep arbitrary objects under string names, separate from
		/// GetService lookups.
		/// </summary>
		Object GetObject(String objName);

		void SetObject(String objName, Object objVal);

		MIRORELIterator Iterate(MIRORELOperation feed, MIRORELItem inputItem);

		MIRORELIterator Iterate(String feed, MIRORELItem inputItem);
	}
}
