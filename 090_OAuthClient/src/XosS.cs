/*
 * Turns an XML description of row changes into SQL statements. SqlScriptReader receives parser
 * callbacks and tracks a state number while it walks sync elements; each sync becomes a SyncBlock
 * holding one ChangeStatementBuilder per before/after pair, and column elements and attributes
 * become ChangeRecord entries in the builder's criteria or afterColumns lists. BuildSql then picks
 * DELETE, INSERT or UPSERT, or UPDATE from which lists are filled and numbers every value as a
 * parameter _0, _1 and so on. UniqueItemList keeps items in insertion order and drops repeated
 * keys regardless of case.
 */
using System;
using System.Collections.Generic;

using MelmeTro;

namespace OAuthClient {
	internal class UniqueItemList<TItem> {
		/// <summary>
		/// The first item for a key wins; later items whose key matches it regardless of case are
		/// dropped.
		/// </summary>
		public void AddIfAbsent(string key, TItem item) {
			if(!keys.ContainsKey(key)) {
				keys.Add(key, UniqueItemList<TItem>.Marker);
				items.Add(item);
			}
		}

		public OAuthClient.ItemList<TItem> GetItems() {
			return items;
		}

		/// <summary>
		/// Used only as a set: every value is the shared Marker.
		/// </summary>
		private Dictionary<string, object> keys= new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private OAuthClient.ItemList<TItem> items= new OAuthClient.ItemList<TItem>();
		static private object Marker= new object();
	}
}
namespace OAuthClient {
	internal class SqlScriptReader
		: OAuthClient.SaxEventHandler {
		/// <summary>
		/// 0 outside any sync, 4 directly inside sync, 1 and 2 after a before or after element
		/// starts or ends, and 3 once the table element inside them has started, where column
		/// elements and text are handled.
		/// </summary>
		private int state;
		private OAuthClient.XmlParser parser;
		/// <summary>
		/// Holds the first problem found; the element callbacks return early once it is set, and
		/// ReadBlocks throws it after parsing.
		/// </summary>
		private Exception error;
		private string definition;
		private OAuthClient.TextBuilder2 text;
		private OAuthClient.ItemList<ChangeRecord> currentChanges;
		private SyncBlock currentBlock;
		private string currentColumn = "";
		private string currentType = "";
		private OAuthClient.ItemList<SyncBlock> blocks= new OAuthClient.ItemList<SyncBlock>();
		
		public SqlScriptReader(string definition) : base() {
			this.parser = new OAuthClient.XmlParser(this, new object());
			this.parser.a();
			this.parser.N("CacheContent=false");
			state = 0;
			this.definition = definition;
			this.text = new OAuthClient.TextBuilder2();
		}

		/// <summary>
		/// Hands the whole definition to the parser with this object as callback target, then
		/// throws any recorded error or returns the blocks in document order.
		/// </summary>
		public SyncBlock[] ReadBlocks() {
			this.parser.B(definition);
			if(error != null) {
				throw error;
			}
			return blocks.l(typeof(SyncBlock));
		}

		public void OnText(string value) {
			// Text counts only in state 3; it is reset to null at every element end, so each
			// column keeps only its own text.
			if(state == 3) {
				if(this.text == null) {
					this.text = new OAuthClient.TextBuilder2();
				}
				this.text.nwd(OAuthClient.StringUtil2.EU(value));
			}
		}

		public void OnComment(string comment) {
		}

		/// <summary>
		/// A column closing in state 3 adds its text and the type from its start tag, or an empty
		/// value when it has no text. Closing after clears Changes, so an after that follows
		/// without a before gets its own builder; closing before moves to state 1 and closing sync
		/// resets to 0.
		/// </summary>
		public void OnEndElement(string namespaceUri, string elementName, string rawName, bool isEmpty) {
			if(error != null) {
				return;
			}

			string localName = StripPrefix(elementName);

			if(state == 3 && OAuthClient.StringHelper.i(localName, currentColumn)) {
				if(currentChanges != null) {
					currentChanges.Add(new OAuthClient.ChangeRecord(currentColumn, this.text == null ? "" : this.text.ToString(), currentType));
				}
			} else if(OAuthClient.StringHelper.i(localName, "after")) {
				if(currentBlock != null) {
					currentBlock.Changes = null;
				}
				state = 2;
			} else if(OAuthClient.StringHelper.i(localName, "before")) {
				state = 1;
			} else if(OAuthClient.StringHelper.i(localName, "sync")) {
				currentBlock = null;
				currentChanges = null;
				state = 0;
			}

			this.text = null;
		}

		public void OnEvdeFen(string value) {
		}

		public void OnEntity(int code, string name) {
		}

		public void OnAttributes(string name, string[] values) {
		}

		public void OnProcessingInstruction(string value) {
		}

		public void OnDeclaration(string value) {
		}

		public void OnWhitespace(string value) {
		}

		public void OnNamespace(string prefix, string uri) {
		}

		public void OnStartElement(string namespaceUri, string elementName, string rawName, bool isEmpty) {
			if(error != null) {
				return;
			}

			string localName = StripPrefix(elementName);

			// An after joins the builder opened by the preceding before, or starts one when none
			// is open. If any attribute decoded as isupsert converts to true, the builder becomes
			// an upsert and the scan stops; an attribute whose check throws is skipped.
			if(OAuthClient.StringHelper.i(localName, "after")) {
				if(currentBlock.Changes == null) {
					currentBlock.Changes = currentBlock.AddBlock();
				}
				state = 2;

				if(!currentBlock.Changes.IsUpsert) {
					for(int i=0; i < this.parser.j(); i++) {
						try {
							if(OAuthClient.StringUtil2.kC(DecodeName(this.parser.N(i)), "isupsert") && OAuthClient.StringUtil2.kd(OAuthClient.StringUtil2.EU(this.parser.u(i)), false)) {
								currentBlock.Changes.IsUpsert = true;
								return;
							}
						} catch(System.Exception) {
						}
					}
				}
			} else if(OAuthClient.StringHelper.i(localName, "before")) {
				// Every before opens a new builder in the current sync block.
				currentBlock.Changes = currentBlock.AddBlock();
				state = 1;
			} else if(OAuthClient.StringHelper.i(localName, "sync")) {
				// Every sync becomes a new block in document order; in state 4 any element other
				// than before, after or sync is reported as unexpected.
				currentBlock = new SyncBlock();

				blocks.Add(currentBlock);
				state = 4;
			} else if(state == 2 || state == 1) {
				if(currentBlock.Changes== null) {
					error = new Exception("The <before> and <after> blocks must be contained in <sync> blocks. More than one set of <before> and <after> blocks must appear in pairs. Error Position: (" + this.parser.jxu + "," + this.parser.q() + ").");
					return;
				}
				bool isQualified = false;
				
				ChangeStatementBuilder change = currentBlock.Changes;
				string tableName = change.TableName;
				
				if("table".Equals(localName) && (this.parser.j() == 3) && "catalog".Equals(DecodeName(this.parser.N(0))) && "schema".Equals(DecodeName(this.parser.N(1))) && "name".Equals(DecodeName(this.parser.N(2)))) {
					isQualified = true;
				}
				if(isQualified) {
					change.Catalog = OAuthClient.StringUtil2.EU(this.parser.u(0));
					change.Schema = OAuthClient.StringUtil2.EU(this.parser.u(1));
					change.TableName = OAuthClient.StringUtil2.EU(this.parser.u(2));
					change.HasSchema = true;
				} else if(tableName.Length == 0) {
					change.TableName= localName;
				} else if(!OAuthClient.StringHelper.i(tableName, localName)) {
					error = new Exception("The table name does not match. Expected: [" + tableName + "]. Error Position: (" + this.parser.jxu + "," + this.parser.q() + ").");
				}

				// before feeds criteria and after feeds afterColumns.
				currentChanges = state == 2 ? change.afterColumns : change.criteria;
				if(!isQualified) {
					for(int j= 0; j < this.parser.j(); j++) {
						currentChanges.Add(new OAuthClient.ChangeRecord(DecodeName(this.parser.N(j)), OAuthClient.StringUtil2.EU(this.parser.u(j)), ""));
					}
				}
				
				state = 3;
			} else if(state == 3) {
				// A child of the table element is a column; its type attribute is kept for the
				// record added when the column closes.
				currentColumn = localName;
				currentType = this.parser.D("type");
				return;
			} else if(state != 0) {
				error = new Exception("Unexpected element encountered: [" + elementName + "]");
			}
		}

		public void OnDocumentType(string name, string value) {
		}

		/// <summary>
		/// Drops a namespace prefix, so x:after is handled as after.
		/// </summary>
		private static string StripPrefix(string name) {
			string localName = name;
			int idx;
			if((idx= localName.IndexOf(':')) > -1) {
				localName= OAuthClient.StringHelper.S(name, idx + 1);
			}
			return localName;
		}
		
		/// <summary>
		/// XmlConvert.DecodeName turns escapes such as _x0020_ back into characters, so
		/// Order_x0020_Id is compared as Order Id.
		/// </summary>
		private static string DecodeName(string name) {
			return System.Xml.XmlConvert.DecodeName(name);
		}
	}
}
namespace OAuthClient {
	/// <summary>
	/// Groups the builders of one sync element in order; Changes is the builder being filled, or
	/// null between an after and the next pair.
	/// </summary>
	internal class SyncBlock {
		public ChangeStatementBuilder Changes;
		public int GetBlockCount() {
			return this.blocks.yC();
		}

		public ChangeStatementBuilder GetBlock(int index) {
			return (OAuthClient.ChangeStatementBuilder)this.blocks.bf(index);
		}

		public ChangeStatementBuilder AddBlock() {
			ChangeStatementBuilder block= new ChangeStatementBuilder();
			this.blocks.Add(block);
			return block;
		}

		private OAuthClient.ItemList<ChangeStatementBuilder> blocks= new OAuthClient.ItemList<ChangeStatementBuilder>();
	}
}
namespace OAuthClient {
	internal class ChangeRecord {
		public string Column;
		public string Value;
		public string DataType;

		public ChangeRecord(string name, string value, string type) {
			this.Column = name;
			this.Value = value;
			this.DataType = type;
		}
	}
}
namespace OAuthClient {
	internal class ChangeStatementBuilder {
		public string Catalog = "";
		public string Schema = "";
		public string TableName = "";
		public bool IsUpsert;
		public bool HasSchema;
		public OAuthClient.ItemList<ChangeRecord> criteria = new OAuthClient.ItemList<ChangeRecord>();
		public OAuthClient.ItemList<ChangeRecord> afterColumns = new OAuthClient.ItemList<ChangeRecord>();
		public OAuthClient.ItemList<ChangeRecord> parameters = new OAuthClient.ItemList<ChangeRecord>();
		
		public string BuildSql() {
			return BuildSql(null);
		}

		/// <summary>
		/// Only before entries give DELETE, after entries with no before or with IsUpsert give
		/// INSERT or UPSERT, and both give UPDATE; neither throws. Without a builder, one from
		/// SqlBuilder.CreateBuilder is used.
		/// </summary>
		public string BuildSql(EvdeFen.Sql.SqlBuilder builder) {
			if(afterColumns.yC() == 0 && criteria.yC() == 0) {
				throw new Exception("Unable to execute command: either 'after' or 'before' must be present.");
			}
			
			EvdeFen.Sql.SqlStatement statement;
			
			if(afterColumns.yC() == 0) {
				// DELETE
				statement= BuildDelete();
			} else if(IsUpsert || criteria.yC() == 0) {
				// INSERT
				statement= BuildInsert();
			} else {
				// UPDATE
				statement = this.BuildUpdate();
			}
			
			if (builder == null) {
				builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			}
			return builder.Build(statement);
		}
		
		// UPDATE
		private EvdeFen.Sql.SqlStatement BuildUpdate() {
			EvdeFen.Sql.SqlTable table;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> changes = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			
			for(int i = 0, j = this.afterColumns.yC(); i < j; i++) {
				ChangeRecord item = (ChangeRecord) this.afterColumns.bf(i);
				string value = item.Value;
				bool unchanged = false;
				
				for(int k = 0, l = this.criteria.yC(); k < l; k++) {
					ChangeRecord item2 = (ChangeRecord) this.criteria.bf(k);
					if(item2.Column.Equals(item.Column)) {
						if (item2.Value.Equals(value)) {
							unchanged= true;
							break;
						} else {
							break;
						}
					}
				}
				
				if(!unchanged) {
					int c = this.parameters.yC();
					changes.Add(new EvdeFen.Sql.SqlGeneralColumn(UnquoteName(item.Column), new EvdeFen.Sql.SqlValueExpression("@_" + c)));
					this.parameters.Add(new ChangeRecord("_" + c, UnquoteName(item.Value), item.DataType));
				}
			}
			
			if(HasSchema) {
				string tableName = OAuthClient.StringUtil2.Tk(TableName) ? null : TableName;
				table = EvdeFen.Sql.SqlTable.CreateBuilder(OAuthClient.StringUtil2.Tk(Catalog) ? null : Catalog, OAuthClient.StringUtil2.Tk(this.Schema) ? null : this.Schema, tableName).Build();
			} else {
				table = EvdeFen.Sql.SqlTable.CreateBuilder(TableName).Build();
			}

			EvdeFen.Sql.SqlUpdateStatement statement = new EvdeFen.Sql.SqlUpdateStatement((EvdeFen.Sql.Dialect)null);
			statement.SetTable(table);
			statement.SetCriteria(this.BuildCriteria());
			statement.SetColumns(changes);
			
			return statement;
		}
		
		// INSERT
		private EvdeFen.Sql.SqlStatement BuildInsert() {
			EvdeFen.Sql.SqlTable table;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			
			for(int i= 0, count = this.afterColumns.yC(); i < count; i++) {
				ChangeRecord item2 = (ChangeRecord) this.afterColumns.bf(i);
				int c = this.parameters.yC();
				columns.Add(new EvdeFen.Sql.SqlGeneralColumn(UnquoteName(item2.Column), new EvdeFen.Sql.SqlValueExpression("@_" + c)));
				this.parameters.Add(new ChangeRecord("_" + c, UnquoteName(item2.Value), item2.DataType));
			}

			if(HasSchema) {
				string tableName = OAuthClient.StringUtil2.Tk(TableName) ? null : TableName;
				table = EvdeFen.Sql.SqlTable.CreateBuilder(OAuthClient.StringUtil2.Tk(Catalog) ? null : Catalog, OAuthClient.StringUtil2.Tk(this.Schema) ? null : this.Schema, tableName).Build();
			} else {
				table = EvdeFen.Sql.SqlTable.CreateBuilder(TableName).Build();
			}
			
			EvdeFen.Sql.SqlStatement statement;
			if(IsUpsert){
				statement = new EvdeFen.Sql.SqlUpsertStatement((EvdeFen.Sql.Dialect)null);
			} else {
				statement = new EvdeFen.Sql.SqlInsertStatement((EvdeFen.Sql.Dialect)null);
			}
			statement.SetTable(table);
			statement.SetColumns(columns);
			
			return statement;
		}
		
		/// <summary>
		/// Only a string longer than two characters that begins and ends with a double quote is cut
		/// with StringHelper.S; anything else, including a bare pair of quotes, is returned as is.
		/// Both column names and values pass through it.
		/// </summary>
		protected internal static string UnquoteName(string d) {
			if(d.Length > 2 && d.StartsWith("\"") && d.EndsWith("\"")) {
				string g = OAuthClient.StringHelper.S(d, 1, d.Length - 1);
				return g;
			}
			return d;
		}
		
		// DELETE
		private EvdeFen.Sql.SqlStatement BuildDelete() {
			EvdeFen.Sql.SqlDeleteStatement statement = new EvdeFen.Sql.SqlDeleteStatement((EvdeFen.Sql.Dialect)null);
			
			EvdeFen.Sql.SqlTable table;
			if(HasSchema) {
				string tableName = OAuthClient.StringUtil2.Tk(TableName) ? null : TableName;
				table = EvdeFen.Sql.SqlTable.CreateBuilder(OAuthClient.StringUtil2.Tk(Catalog) ? null : Catalog, OAuthClient.StringUtil2.Tk(this.Schema) ? null : this.Schema, tableName).Build();
			} else {
				table = EvdeFen.Sql.SqlTable.CreateBuilder(TableName).Build();
			}
			
			statement.SetTable(table);
			statement.SetCriteria(this.BuildCriteria());
			
			return statement;
		}

		private EvdeFen.Sql.SqlConditionNode BuildCriteria() {
			EvdeFen.Sql.SqlConditionNode condition = null;
			
			for(int i= 0, count = criteria.yC(); i < count; i++) {
				ChangeRecord item = (ChangeRecord) this.criteria.bf(i);
				int c = this.parameters.yC();
				if(condition == null) {
					condition = new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(UnquoteName(item.Column)), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@_" + c));
				} else {
					condition = new EvdeFen.Sql.SqlCondition(condition, EvdeFen.Sql.SqlLogicalOperator.And, new EvdeFen.Sql.SqlCriteria(new EvdeFen.Sql.SqlGeneralColumn(UnquoteName(item.Column)), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlValueExpression("@_" + c)));
				}
				this.parameters.Add(new ChangeRecord("_" + c, UnquoteName(item.Value), item.DataType));
			}
			return condition;
		}
	}
}
