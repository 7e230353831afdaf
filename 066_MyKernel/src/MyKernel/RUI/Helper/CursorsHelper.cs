/*
 * Loads two cursors once, in the static constructor, from resources embedded in the executing
 * assembly, and exposes them as read-only properties. A missing resource leaves that cursor null.
 * Any exception while loading is written to the console and the journal, and it leaves any cursor
 * not yet loaded null.
 */
using System.Windows.Input;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;

namespace MyKernel.RUI.Helper;

public static class CursorsHelper
{
	private static readonly Cursor openedHand;

	private static readonly Cursor closedHand;

	public static Cursor OpenedHand => openedHand;

	public static Cursor ClosedHand => closedHand;

	static CursorsHelper()
	{
		try
		{
			System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			var text = TextLookup.abt(1998386995);
			using (System.IO.Stream manifestResourceStream = executingAssembly.GetManifestResourceStream(TextLookup.abt(1998386951)))
			{
				if (manifestResourceStream != null)
				{
					openedHand = new Cursor(manifestResourceStream);
				}
			}
			using System.IO.Stream stream = executingAssembly.GetManifestResourceStream(text);
			if (stream != null)
			{
				closedHand = new Cursor(stream);
			}
		}
		catch (System.Exception ex)
		{
			ConsoleHelper.WriteLine(ex.Message);
			Journal.EcrireException(ex);
		}
	}
}
