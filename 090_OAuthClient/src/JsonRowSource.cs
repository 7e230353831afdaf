/*
 * Gives index-based access to names, extra info and type codes, read either from column metadata
 * (mode 0) or from procedure parameters (mode 1). Any other mode returns 0, null or type code 16.
 */
using System.Xml.XPath;

namespace OAuthClient{
	internal class JsonRowSource {
		private int mode;
		private ColumnInfoCollection columns;
		private ProcedureParameterList parameters;
		public JsonRowSource(EvdeFen.Sql.ColumnInfo[] columnInfos) {
			this.mode=0;
			columns=new ColumnInfoCollection(columnInfos);
		}
		public JsonRowSource(ProcedureParameterList parameterList) {
			this.mode=1;
			this.parameters=parameterList;
		}
		/// <summary>
		/// Returns null in parameter mode, because only the column constructor sets columns.
		/// </summary>
		public ColumnInfoCollection GetColumnSet() {
			return columns;
		}
		public int GetRowCount() {
			switch(this.mode) {
				case 0: return this.columns.GetCount();
				case 1: return this.parameters.GetCount();
				default: return 0;
			}
		}
		public string GetAttribute(int index,string name) {
			switch(this.mode) {
				case 0: return this.columns.GetExtraInfoAt(index,name);
				case 1: return this.parameters.GetExtraInfoByIndex(index,name);
				default: return null;
			}
		}
		public string GetValue(int index) {
			switch(this.mode) {
				case 0: return this.columns.GetColumnNameAt(index);
				case 1: return this.parameters.GetParameterNameAt(index);
				default: return null;
			}
		}
		public int GetColumnType(int index) {
			switch(this.mode) {
				case 0: return this.columns.GetDataTypeAt(index);
				case 1: return this.parameters.GetDataTypeAt(index);
				default: return  16;
			}
		}
	}
}
