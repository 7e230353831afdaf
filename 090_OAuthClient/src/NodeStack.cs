/*
 * Keeps a stack of NodeFrame objects in a list, with top as the index of the last frame. Its
 * broadcast methods apply the same open, step or pair operation to every frame from bottom to top.
 * Each frame therefore records the structure seen since it was pushed, and TopText renders only
 * the newest one.
 */
namespace OAuthClient
{
	internal class NodeStack
	{
		private ItemList2<NodeFrame> frames;
		/// <summary>
		/// -1 when the stack is empty, so Depth returns top + 1.
		/// </summary>
		private int top = -1;
		private bool escapeValues = true;
		private bool omitEmpty = true;
		public NodeStack()
		{
			this.frames = new ItemList2<NodeFrame>();
			this.top = -1;
		}
		public void SetEscapeValues(bool value)
		{
			this.escapeValues = value;
		}
		public void SetOmitEmpty(bool value)
		{
			this.omitEmpty = value;
		}
		public bool IsRoot()
		{
			return this.top < 0;
		}
		public int Depth()
		{
			return this.top + 1;
		}
		/// <summary>
		/// New frames take the escape and omit settings in force at push time; later setter calls
		/// don't change existing frames.
		/// </summary>
		public void Push(string name)
		{
			this.frames.Add(new NodeFrame(name, this.escapeValues, this.omitEmpty));
			this.top++;
		}
		/// <summary>
		/// Close runs on the top frame before it is removed from the list.
		/// </summary>
		public void Pop()
		{
			this.frames.P(this.top).Close();
			this.frames.B(this.top);
			this.top--;
		}
		public bool IsTopClosed()
		{
			return this.frames.P(this.top).IsClosed();
		}
		public string TopName()
		{
			return this.frames.P(this.top).Name();
		}
		public string TopText()
		{
			return this.frames.P(this.top).ToString();
		}
		/// <summary>
		/// Every frame from 0 to top, not just the top one, opens the object.
		/// </summary>
		public void AppendKeyToAll(string key)
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.frames.P(i).OpenObject(key);
			}
		}
		public void CloseAll()
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.frames.P(i).StepOut();
			}
		}
		public void SetValueAll(string key)
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.frames.P(i).OpenArray(key);
			}
		}
		public void AscendAll()
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.frames.P(i).StepBack();
			}
		}
		public void AddPairToAll(string key, string value)
		{
			for (int i = 0; i <= this.top; i++)
			{
				this.frames.P(i).AddPair(key, value);
			}
		}
	}
}
