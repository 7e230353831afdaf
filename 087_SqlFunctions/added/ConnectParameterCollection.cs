using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.CData.Connect
{
	/// <summary>The parameters of a ConnectCommand, found by position or by name (case ignored).</summary>
	public class ConnectParameterCollection : DbParameterCollection
	{
		private readonly List<ConnectParameter> parameters = new List<ConnectParameter>();

		public override int Count
		{
			get { return this.parameters.Count; }
		}

		public override object SyncRoot
		{
			get { return ((ICollection)this.parameters).SyncRoot; }
		}

		public new ConnectParameter this[int index]
		{
			get { return this.parameters[index]; }
			set { this.parameters[index] = value; }
		}

		public new ConnectParameter this[string name]
		{
			get { return (ConnectParameter)GetParameter(name); }
			set { SetParameter(name, value); }
		}

		public override int Add(object value)
		{
			this.parameters.Add((ConnectParameter)value);
			return this.parameters.Count - 1;
		}

		public ConnectParameter Add(string name, object value)
		{
			ConnectParameter parameter = new ConnectParameter();
			parameter.ParameterName = name;
			parameter.Value = value;
			Add(parameter);
			return parameter;
		}

		public ConnectParameter AddWithValue(string name, object value)
		{
			return Add(name, value);
		}

		public override void AddRange(Array values)
		{
			foreach (object value in values)
			{
				Add(value);
			}
		}

		public override void Clear()
		{
			this.parameters.Clear();
		}

		public override bool Contains(object value)
		{
			return this.parameters.Contains(value as ConnectParameter);
		}

		public override bool Contains(string name)
		{
			return IndexOf(name) >= 0;
		}

		public override void CopyTo(Array array, int index)
		{
			((ICollection)this.parameters).CopyTo(array, index);
		}

		public override IEnumerator GetEnumerator()
		{
			return this.parameters.GetEnumerator();
		}

		public override int IndexOf(object value)
		{
			return this.parameters.IndexOf(value as ConnectParameter);
		}

		/// <summary>The position of the parameter of that name; a leading @ on either side is ignored.</summary>
		public override int IndexOf(string name)
		{
			string key = name == null ? null : name.TrimStart('@');
			for (int i = 0; i < this.parameters.Count; i++)
			{
				string other = this.parameters[i].ParameterName;
				if (other != null && string.Equals(other.TrimStart('@'), key, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		public override void Insert(int index, object value)
		{
			this.parameters.Insert(index, (ConnectParameter)value);
		}

		public override void Remove(object value)
		{
			this.parameters.Remove((ConnectParameter)value);
		}

		public override void RemoveAt(int index)
		{
			this.parameters.RemoveAt(index);
		}

		public override void RemoveAt(string name)
		{
			int index = IndexOf(name);
			if (index < 0)
			{
				throw new IndexOutOfRangeException(name);
			}
			this.parameters.RemoveAt(index);
		}

		protected override DbParameter GetParameter(int index)
		{
			return this.parameters[index];
		}

		protected override DbParameter GetParameter(string name)
		{
			int index = IndexOf(name);
			if (index < 0)
			{
				throw new IndexOutOfRangeException(name);
			}
			return this.parameters[index];
		}

		protected override void SetParameter(int index, DbParameter value)
		{
			this.parameters[index] = (ConnectParameter)value;
		}

		protected override void SetParameter(string name, DbParameter value)
		{
			int index = IndexOf(name);
			if (index < 0)
			{
				throw new IndexOutOfRangeException(name);
			}
			this.parameters[index] = (ConnectParameter)value;
		}
	}
}
