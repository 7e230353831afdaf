namespace DataAccess
{
	
	/// <summary>
	/// Thin wrapper over StringBuilder; index and length arguments throw as StringBuilder does when
	/// out of range.
	/// </summary>
	public partial class TextBuffer
	{
		private System.Text.StringBuilder builder;		
		/// <summary>Returns the length of the character sequence.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int GetLength()
		{
			return builder.Length;
		}
		
		/// <summary>Sets the length of the character sequence.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void  SetLength(int length)
		{
			// Shortening drops trailing characters; lengthening pads with '\0'.
			builder.Length = length;
		}
		/// <summary> Returns the char value at the specified index. An index ranges from 0 to length - 1.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public char ItemAt(int index)
		{
			return builder[index];
		}
		/// <summary> Creates a TextBuffer whose value is initialized to the contents of the 
		/// specified string.
		/// </summary>
		/// <param name="value">the initial value of the buffer.
		/// </param>
		public TextBuffer(System.String value):this()
		{
			Append(value);
		}
		/// <summary> Creates a TextBuffer with no characters in it.</summary>
		public TextBuffer()
		{
			builder = new System.Text.StringBuilder();
		}
		/// <summary> Creates a TextBuffer with no characters in it and the
		/// specified initial capacity.
		/// </summary>
		/// <param name="capacity">the initial capacity.
		/// </param>
		public TextBuffer(int capacity)
		{
			builder = new System.Text.StringBuilder(capacity);
		}
		
		/// <summary> Sets the length of the character sequence.</summary>
		public void  Truncate(int length)
		{
			this.SetLength(length);
		}
		
		/// <summary> Appends the specified byte value to the buffer.</summary>
		public virtual TextBuffer Append(byte value)
		{
			// StringBuilder.Append(byte) appends the decimal text, so 65 adds "65", not 'A'.
			builder.Append(value);
			return this;
		}
		/// <summary> Appends the string form of the specified object to the buffer.</summary>
		public virtual TextBuffer Append(System.Object value)
		{
			// Throws NullReferenceException for a null value.
			return Append(value.ToString());
		}
		/// <summary> Appends the contents of the specified buffer to the buffer.</summary>
		public virtual TextBuffer Append(TextBuffer value)
		{
			return Append(value.ToString());
		}
		
		/// <summary> Appends the specified byte[] to the buffer.</summary>
		public virtual TextBuffer Append(System.Byte[] value)
		{
			return AppendRange(value, 0, value.Length);
		}
		
		/// <summary> Appends the specified number of bytes, starting at the given index, to the buffer.</summary>
		public virtual TextBuffer AppendRange(System.Byte[] value, int start, int count)
		{
			// Bytes are decoded with the encoding returned by StringSlicer.f, not appended as
			// numbers.
			builder.Append(StringSlicer.f().GetChars(value, start, count));
			return this;
		}
		
		/// <summary> Appends the characters of the string between start (inclusive) and end (exclusive) to the buffer.</summary>
		public virtual TextBuffer AppendRange(System.String value, int start, int end)
		{
			// Takes an end index, not a count: (value, 2, 5) appends three characters.
			builder.Append(value, start, end - start);
			return this;
		}
		
		/// <summary> Appends the specified string to the buffer.</summary>
		public virtual TextBuffer Append(System.String value)
		{
			builder.Append(value);
			return this;
		}

        /// <summary> Appends the specified character to the buffer.</summary>
        public virtual TextBuffer Append(char value)
		{
			builder.Append(value);
			return this;
		}
		
		/// <summary> Inserts the string into this sequence.</summary>
		public virtual TextBuffer Insert(int index, System.String value)
		{
			builder.Insert(index, value);
			return this;
		}
		
		/// <summary> Inserts the character into this sequence.</summary>
		public virtual TextBuffer Insert(int index, char value)
		{
			builder.Insert(index, value);
			return this;
		}

		/// <summary> Removes the characters in a substring of this sequence.
		/// The substring begins at the specified start and extends to 
		/// the character at index end - 1.
		/// </summary>
		/// <param name="start">The beginning index, inclusive.
		/// </param>
		/// <param name="end">The ending index, exclusive.
		/// </param>
		/// <returns> This buffer.
		/// </returns>
		public virtual TextBuffer Remove(int start, int end)
		{	builder.Remove(start, end - start);
			return this;
		}

        /// <summary> 	Appends the specified number of characters, starting at the given index,
        /// to this character sequence.
        /// </summary>
        public virtual TextBuffer AppendRange(char[] value, int start, int count)
		{	builder.Append(value, start, count);
			return this;
		}		
		public char CharAt(int index) {
			return builder[index];
		}
		
		/// <summary> Returns the contents of the buffer as bytes.</summary>
		/// <returns> The contents as a byte[]
		/// </returns>
		public virtual byte[] GetBytes()
		{   
			// Encodes through StringSlicer.b, the same path as StreamWrapper.Write(string).
			return StringSlicer.b(this.ToString());
		}
		public override System.String ToString()
		{
			return builder.ToString();
		}

        /// <summary> Returns a new buffer holding the characters of this sequence in reverse order.
        /// </summary>
        public TextBuffer Reverse()
		{
			// Reverses UTF-16 code units, so a surrogate pair comes out in reversed order.
			char[] temp = builder.ToString().ToCharArray();
			System.Array.Reverse(temp);
			return new TextBuffer(new System.String(temp));
		}

        /// <summary> Returns the substring that starts at the given index and has the given length.
        /// </summary>
        public System.String Substring(int start, int length)
		{
			return builder.ToString(start, length);
		}    
        
		public int IndexOf2(System.String value)
		{
			return builder.ToString().IndexOf(value);
		}
		
		public int LastIndexOf2(System.String value)
		{
			return builder.ToString().LastIndexOf(value);
		}
		
		public int IndexOfFrom(System.String value, int fromIndex)
		{
			return builder.ToString().IndexOf(value, fromIndex);
		}
		
		/// <summary> Replaces the characters between start (inclusive) and end (exclusive) with the given string.</summary>
		public TextBuffer ReplaceRange(int start, int end, System.String value)
		{
			// Invalid or empty ranges leave the buffer unchanged without throwing; ReplaceRange(2,
			// 2, "x") inserts nothing.
			if (start >= 0 && start < end && end <= builder.Length)
			{
				builder.Remove(start, end - start);
				builder.Insert(start, value);
			}
			return this;
		}
	}
}
