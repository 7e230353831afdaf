/*
 * Steps through a precomputed MatchCollection. NextMatch advances to the next match and records
 * its start, end and the previous end. Reset rewinds and immediately consumes the first match, so
 * right after construction the first match is current whenever HasMatch is true.
 */
using SqlFunctions;
using System;
using System.Text.RegularExpressions;

namespace SqlFunctions {
internal sealed partial class PatternMatch {
	private MatchCollection matches;
	private int index;
	private Match current;
	private int start;
	private int end;
	private int lastEnd;
	private bool hasMatch;
	private string input = "";

	public PatternMatch(string a, MatchCollection b) {
		this.input = a;
		this.matches = b;
		this.Reset();
	}

	public bool HasMatch() {
		return this.hasMatch;
	}

	/// <summary>
	/// Because construction already consumed the first match, the first call here moves to the
	/// second. Past the end it returns false and clears current; with a null collection it always
	/// returns false.
	/// </summary>
	public bool NextMatch() {
		bool a = false;
		if (this.matches != null) {
			a = this.index < this.matches.Count;
			if (a) {
				this.current = this.matches[this.index++];
				this.lastEnd = this.end;
				this.start = this.current.Index;
				this.end = this.start + this.current.Length;
			} else {
				this.current = null;
			}
		}
		return a;
	}

	/// <summary>
	/// Valid only while a match is current; group 0 is the whole match.
	/// </summary>
	public string Group(int a) {
		return this.current.Groups[a].Value;
	}

	public void Reset() {
		this.index = 0;
		this.current = null;
		this.start = 0;
		this.end = 0;
		this.lastEnd = 0;
		this.hasMatch = this.NextMatch();
	}
}
}
