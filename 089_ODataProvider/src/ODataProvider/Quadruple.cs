/*
 * Holds four public mutable integers. The constructor always overwrites their zero defaults.
 */
using ODataProvider;

namespace ODataProvider {
	internal sealed class Quadruple {
		
		public int FirstValue = 0;
		
		public int SecondValue = 0;
		
		public int ThirdValue = 0;
		
		public int FourthValue = 0;

		public Quadruple(int first, int second, int third, int fourth) {
			this.FirstValue = first;
			this.SecondValue = second;
			this.ThirdValue = third;
			this.FourthValue = fourth; 
		}
	}

}
