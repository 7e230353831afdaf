/*
 * Base for join nodes that carry a condition. The constructor attaches the given SqlConditionNode
 * and keeps it for Condition(). Subclasses supply the SqlJoin through Join(). BuildColumnInfo
 * describes the node's column from its alias, source name and display name, and uses an empty
 * alias when none is set.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
   internal abstract class ConditionalJoin : BinaryNode, ICondition, IAliasable, ISqlQueryDescriptor, ChildNode, IComparableValue {
      public ConditionalJoin(String fullName, ICondition thisParent, SqlConditionNode conditionNode) : base(fullName, thisParent) {
         AddAttached((Object) conditionNode);
         condition = conditionNode;
      }
      protected override ColumnInfo BuildColumnInfo(int idx, int subIdx) {
         String alias = GetColumnAlias();
         if (alias == null) {
            alias = "";
         }
         return new MetaInfo(idx, "", "", alias, alias, GetSourceName(), GetDisplayName(), 3, 0, 1, 0, 0, false, false, false, true, true, false, false, null, null, null);
      }
      public SqlConditionNode Condition() {
         return condition;
      }
      abstract public SqlJoin Join();
      private SqlConditionNode condition;
   }
}
