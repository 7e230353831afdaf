/*
 * Holds an event handler for a command whose label comes from a resource string lookup.
 */
using MyKernel.RUI.UndoRedo;
using System;

internal sealed class SourceEventHandlerDC : CommandBase
	{
		private readonly EventHandler _handler;

		internal SourceEventHandlerDC(EventHandler handler)
			: base(ResourceStrings.diy(-1113804011))
		{
			_handler = handler;
		}
	}
