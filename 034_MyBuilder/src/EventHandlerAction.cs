/*
 * Command that keeps an event handler and defines no execution logic of its own.
 */
using System;

internal sealed class EventHandlerAction : CommandBase
{
	private readonly EventHandler _methode;

	internal EventHandlerAction(EventHandler methode) : base("EventHandlerAction")
	{
		_methode = methode;
	}
}
