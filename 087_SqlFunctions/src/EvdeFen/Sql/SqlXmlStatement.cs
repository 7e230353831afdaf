/*
 * Holds a SQL statement given as raw XML text together with its dialect. Clone builds a bare
 * instance through the private constructor with a null dialect, then copies the base state and the
 * XML text onto it.
 */
using EvdeFen;

namespace EvdeFen.Sql {
					public class SqlXmlStatement : SqlStatement {

									/// <summary>
									/// xml string
									/// </summary>
									private string xml;

									/// <summary>
									/// constructor
									/// </summary>
									/// <param name="xmlString"> xml string for SQL.</param>
									/// <param name="dialectProcessor"> the dialect processor.</param>
									public SqlXmlStatement(string xmlString, Dialect dialectProcessor) : base(dialectProcessor) {
													this.xml = xmlString;
					}

					private SqlXmlStatement(Dialect dialectProcessor) : base(dialectProcessor) {
					}

					public string GetXmlString() {
													return xml;
					}

					public override void Accept(ISqlQueryVisitor visitor) {

					}

					public override object Clone() {
									SqlXmlStatement clone = new SqlXmlStatement(null);
													clone.Copy(this);
									return clone;
					}

					protected override void Copy(SqlStatement obj) {
									base.Copy(obj);
									// The cast throws if obj is not an SqlXmlStatement, so Copy
									// only accepts instances of this type.
									SqlXmlStatement x = (SqlXmlStatement)obj;
									xml = x.xml;
					}

	}
}
