/*
 * Represents one SQL filter fragment with a three-valued known result, where null means unknown.
 * It also records whether it holds a real predicate, whether it must stay out of non-forced OR
 * merges, and an optional CriteriaDisjunction. And and Or shortcut known true and false results
 * and build parenthesised combined text. And also tries to merge criteria that refer to the same
 * table. Not rewrites the instance in place.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace DataAccess {
	internal class FilterCondition {
		 public FilterCondition(bool hasPredicate, string text, bool? result, bool keepSeparate, CriteriaDisjunction criteria) {
			 this.hasPredicate = hasPredicate;
			 this.text = text;
			 // Empty text is replaced by the always-true "1=1".
			 if (SqlNames.IsNullOrEmpty(this.text)) {
				 this.text = "1=1";
			 }
			 this.result = result;
			 this.keepSeparate = keepSeparate;
			 this.criteria = criteria;
		 }

		 /// <summary>
		 /// A side without a predicate contributes "1=1" whatever its text, e.g. "a=1" with a
		 /// predicate AND one without gives "(a=1 AND 1=1)".
		 /// </summary>
		 private static string JoinTexts(FilterCondition left, FilterCondition right, string separator) {
			 StringBuilder builder = new StringBuilder();
			 builder.Append("(");
			 if (left.HasPredicate()) {
				 builder.Append(left.GetText());
			 } else {
				 builder.Append("1=1");
			 }
			 builder.Append(separator);
			 if (right.HasPredicate()) {
				 builder.Append(right.GetText());
			 } else {
				 builder.Append("1=1");
			 }
			 builder.Append(")");
			 return builder.ToString();
		 }

		 public bool? GetResult() {
			 return result;
		 }

		 public string GetText() {
			 return text;
		 }

		 public bool HasPredicate() {
			 return hasPredicate;
		 }

		 public bool IsUnknown() {
			 return !result.HasValue;
		 }

		 public bool IsFalse() {
			 return result.HasValue && result.Equals(false);
		 }

		 public bool IsTrue() {
			 return result.HasValue && result.Equals(true);
		 }

		 /// <summary>
		 /// A true side yields the other side's result and returns the other instance unchanged
		 /// when that is unknown. A false side gives false. When both are unknown the result stays
		 /// null.
		 /// </summary>
		 public FilterCondition And(FilterCondition other, IQueryContext context) {
			 bool? combinedResult = null;
			 if (IsTrue()) {
				 if (other.IsUnknown()) {
					 return other;
				 }
				 combinedResult = other.result;
			 } else if (other.IsTrue()) {
				 if (IsUnknown()) {
					 return this;
				 }
				 combinedResult = result;
			 } else if (IsFalse() || other.IsFalse()) {
				 combinedResult = false;
			 }
			 bool bothPredicates = HasPredicate() && other.HasPredicate();
			 bool separate = keepSeparate || other.keepSeparate;
			 CriteriaDisjunction merged = null;
			 // Criteria are merged only while the result is still unknown, both sides have
			 // predicates and criteria, and both criteria are on the same table.
			 if (!combinedResult.HasValue && bothPredicates && criteria != null && other.criteria != null && criteria.HasSameTable(other.criteria)) {
				 merged = criteria.AndWith(other.criteria, MatchLevel.Full, context.GetResultSink(), context);
			 }
			 string combinedText = null;
			 if (merged != null) {
				 // An empty merge means the conditions cannot both hold, so the result is set to
				 // false and no merged text is produced.
				 if (merged.IsEmpty()) {
					 combinedResult = false;
					 if (DataAccessBase3.K) {
						 DataAccessBase3.f("!!! WHERE optimization got empty filter !!!");
					 }
				 } else {
					 combinedText = "(" + merged.BuildWhereClause() + ")";
					 // Reports through DataAccessBase3.f only when the merged clause differs from
					 // both plain AND orderings of the two texts.
					 if (DataAccessBase3.K && combinedText != null) {
						 string leftText = GetText();
						 string rightText = other.GetText();
						 if (!SqlNames.NamesEqual(combinedText, "((" + leftText + ") AND (" + rightText + "))") && !SqlNames.NamesEqual(combinedText, "((" + rightText + ") AND (" + leftText + "))")) {
							 DataAccessBase3.f("!!! WHERE optimization created new filter '" + combinedText + "' !!!");
						 }
					 }
				 }
			 }
			 if (combinedText == null) {
				 combinedText = JoinTexts(this, other, " AND ");
			 }
			 // The result has a predicate only if both sides do. It keeps keepSeparate if either
			 // side had it, and it carries the merged criteria, or null, so a later And can merge
			 // again only after a successful merge.
			 return new FilterCondition(bothPredicates, combinedText, combinedResult, separate, merged);
		 }

		 /// <summary>
		 /// Without force, returns null if either side must stay separate. A false side yields the
		 /// other side's result and returns the other instance when that is unknown. Either side
		 /// being true gives true. The result never stays separate and carries no criteria.
		 /// </summary>
		 public FilterCondition Or(FilterCondition other, bool force) {
			 if (!force && (keepSeparate || other.keepSeparate)) {
				 return null;
			 }
			 bool? combinedResult = null;
			 if (IsFalse()) {
				 if (other.IsUnknown()) {
					 return other;
				 }
				 combinedResult = other.GetResult();
			 } else if (other.IsFalse()) {
				 if (IsUnknown()) {
					 return this;
				 }
				 combinedResult = GetResult();
			 } else if (IsTrue() || other.IsTrue()) {
				 combinedResult = true;
			 }
			 bool bothPredicates = HasPredicate() && other.HasPredicate();
			 string combinedText = JoinTexts(this, other, " OR ");
			 return new FilterCondition(bothPredicates, combinedText, combinedResult, false, null);
		 }

		 /// <summary>
		 /// Changes this instance and returns it. A condition without a predicate always becomes
		 /// true. Otherwise true and false swap, e.g. false becomes true, and unknown stays
		 /// unknown.
		 /// </summary>
		 public FilterCondition Not() {
			 text = (text != null) ? ("NOT (" + text + ")") : null;
			 if (!HasPredicate()) {
				 result = true;
				 return this;
			 }
			 if (IsTrue()) {
				 result = false;
			 } else if (IsFalse()) {
				 result = true;
			 }
			 return this;
		 }

		 private string text;
		 private bool? result;
		 private bool hasPredicate;
		 /// <summary>
		 /// When set, blocks non-forced Or from merging this condition.
		 /// </summary>
		 private bool keepSeparate;
		 private CriteriaDisjunction criteria;
	}
}
