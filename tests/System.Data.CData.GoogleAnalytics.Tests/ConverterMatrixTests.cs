using DataAccess;
using Xunit;

namespace System.Data.CData.GoogleAnalytics.Tests
{
	/// <summary>ConverterMatrix: one slot per column and supported type.</summary>
	public class ConverterMatrixTests
	{
		private sealed class Mapper : IValueMapper
		{
			public object MapValue(object value, ConnectionSettings settings) { return value; }
		}

		[Fact]
		public void TheLastTypeStaysInItsColumn()
		{
			ConverterMatrix matrix = new ConverterMatrix(2);
			Mapper mapper = new Mapper();
			matrix.SetConverter(0, -99, mapper);
			matrix.SetConverter(1, -99, mapper);
			Assert.Null(matrix.GetConverter(1, 1));
			Assert.Same(mapper, matrix.GetConverter(1, -99));
		}
	}
}
