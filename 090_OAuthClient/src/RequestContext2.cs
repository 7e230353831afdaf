/*
 * Holds nine text buffers and an integer state, each exposed through a getter; ResetAll clears
 * every buffer and sets the state to 0.
 */
using System;
using OAuthClient;

namespace OAuthClient
{
	internal sealed class RequestContext2 : ICloneable
	{
		private ByteBuffer subTree = new ByteBuffer();

		private ByteBuffer path = new ByteBuffer();

		private ByteBuffer text = new ByteBuffer();

		private ByteBuffer name = new ByteBuffer();

		private ByteBuffer child = new ByteBuffer();

		private ByteBuffer parent = new ByteBuffer();

		private ByteBuffer type = new ByteBuffer();

		private ByteBuffer element = new ByteBuffer();

		private ByteBuffer attribute = new ByteBuffer();

		/// <summary>
		/// Besides its default, only ResetAll assigns it, always to 0.
		/// </summary>
		private int state;

		public void ResetAll()
		{
			subTree.o();
			path.o();
			text.o();
			name.o();
			state = 0;
			child.o();
			parent.o();
			type.o();
			element.o();
			attribute.o();
		}

		public string GetSubTree()
		{
			return subTree.P();
		}

		public string GetPath()
		{
			return path.P();
		}

		public string GetText()
		{
			return text.P();
		}

		public string GetName()
		{
			return name.P();
		}

		public int GetState()
		{
			return state;
		}

		public string GetChild()
		{
			return child.P();
		}

		public string GetParent()
		{
			return parent.P();
		}

		public string GetType()
		{
			return type.P();
		}

		public string GetElement()
		{
			return element.P();
		}

		public string GetAttribute()
		{
			return attribute.P();
		}

		public object Clone()
		{
			// MemberwiseClone copies field references only, so a clone shares the same ByteBuffer
			// instances, and a change to a buffer through either object shows in both.
			return MemberwiseClone();
		}
	}
}
