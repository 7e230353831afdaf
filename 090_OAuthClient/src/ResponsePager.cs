/*
 * Drives paged reads for a request item and holds a few small operations used alongside it.
 * ResponsePager reads the paging attributes once in its constructor and picks a mode: 4 from
 * pageurlpath, 1 from pageoffsetparam, 3 from pagenumberparam, 2 from pagetokenpath, or 0 if none
 * is set. It also sorts each configured path into a location code by its prefix. For each request,
 * ReadInputOffset loads the incoming rows@next value, ApplyNextPageInput writes page parameters or
 * a new uri onto the item, and ApplyOutputMapping registers mappings that capture rows@next and
 * hasmorepages from the response. AdvanceOffset is then called once per row to set the next
 * rows@next, and HasNextPage reports whether paging continues. The other classes push a page
 * token, pass on a Timeout, release session limits, fetch Cognito tokens, copy AWS credentials and
 * translate messages.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Xml.Schema;
using MelmeTro;
using EvdeFen.Sql;
using Exception = System.Exception;

namespace OAuthClient {
	/// <summary>
	/// All state is per instance and changes between requests, so one pager serves one paged
	/// sequence of requests.
	/// </summary>
	internal sealed class ResponsePager {
		/// <summary>
		/// Stays 0 when Initialize finds no paging attribute, and every switch below then does
		/// nothing.
		/// </summary>
		private int     pagingMode              = 0;
		/// <summary>
		/// Holds the query parameter name in modes 1 to 3. In mode 4 Initialize leaves it null, and
		/// ApplyNextPageInput later stores the base URL here and keeps it for later pages.
		/// </summary>
		private string  pageParamName         = null;
		/// <summary>
		/// In mode 2 this is the response path of the page token. In mode 4 it is the path or
		/// header that carries the next page URL.
		/// </summary>
		private string  nextPagePath             = null;
		private string  pageSizeParam            = null;
		/// <summary>
		/// Holds the raw rows@next input in modes 2 and 4. Modes 1 and 3 read that input into
		/// currentOffset instead.
		/// </summary>
		private string  nextPageValue             = null;
		private string  hasMorePath     = null;
		/// <summary>
		/// In mode 1 this is the row offset sent with the current request. In mode 3 it is the page
		/// number.
		/// </summary>
		private int     currentOffset       = 0;
		private int     startOffset        = 0;
		/// <summary>
		/// Counts AdvanceOffset calls since ReadInputOffset last set it to 0, and is compared
		/// against pageSize.
		/// </summary>
		private int     rowCount     = 0;
		private int     initialOffset     = 0;
		/// <summary>
		/// 0 means no row limit. Both Initialize and AdvanceOffset treat 0 specially.
		/// </summary>
		private int     maxRows     = 0; 
		private int     pageSize   = 0; 
		/// <summary>
		/// Location codes come from GetPathLocation: 1 for "/" or "$.", 3 for "header:", 2 for "{",
		/// and 0 otherwise.
		/// </summary>
		private int     pageParamLocation   = 0;
		private int     pageSizeParamLocation   = 0;
		private int     hasMorePathLocation  = 0;

		public int GetPagingMode() {
			return pagingMode;
		}

		/// <summary>
		/// The has-more value is checked first. With a header location it is read from the item
		/// attribute named by the path itself; otherwise it is read from the hasmorepages attribute
		/// that the output mappings fill. When kd rejects the value, rows@next is cleared and false
		/// is returned. A MIRORELException during this check is ignored, so the result falls
		/// through to the mode test.
		/// </summary>
		public bool HasNextPage(MelmeTro.MIRORELItem item) {
			if (!StringUtil2.Tk(this.hasMorePath)) {
				try {
					if (hasMorePathLocation == 3) {
						if (!StringUtil2.kd(item.GetAttr(this.hasMorePath), true)) {
							item.SetAttr("rows@next", null);
							return false;
						}
					} else {
						if (!StringUtil2.kd(item.GetAttr("hasmorepages"), true)) {
							item.SetAttr("rows@next", null);
							return false;
						}
					}
				} catch (MelmeTro.MIRORELException) {}
			}

			// Mode 4 continues only when the next URL comes from a header. Modes 1 and 3 always
			// continue, and modes 0 and 2 return false here.
			if (pagingMode == 4) {
				return pageParamLocation == 3;
			} else if (pagingMode == 1) {
				return true;
			} else {
				return pagingMode == 3;
			}
		}

		/// <summary>
		/// ResolveLocations reads the fields that Initialize sets, so the two calls must stay in
		/// this order.
		/// </summary>
		public ResponsePager(MelmeTro.MIRORELItem item, int limit, int skip) {
			this.Initialize(item, limit, skip);
			this.ResolveLocations();
		}

		/// <summary>
		/// Attributes are checked in a fixed order: pageurlpath, then pageoffsetparam, then
		/// pagenumberparam, then pagetokenpath. The first one found sets the mode and the later
		/// ones are ignored. Invalid combinations throw MIRORELException with code "PagingInfo".
		/// </summary>
		private void Initialize(MelmeTro.MIRORELItem item, int limit, int skip) {
			if (limit > 0) {
				this.maxRows = limit;
			} else {
				this.maxRows = 0;
			}
			if (skip > 0) {
				this.initialOffset = skip;
			} else {
				this.initialOffset = 0;
			}
			if (!StringUtil2.Tk(item.GetAttr("hasmorepath"))) {
				this.hasMorePath = item.GetAttr("hasmorepath");
				this.hasMorePathLocation = this.GetPathLocation(this.hasMorePath);
			}
			if (!StringUtil2.Tk(item.GetAttr("pageurlpath"))) {
				this.pagingMode = 4;
				this.nextPagePath = item.GetAttr("pageurlpath");
				// In URL mode the page size is kept only when both pagesize and pagesizeparam pass
				// the check. Otherwise pageSize stays 0 and pageSizeParam stays null.
				if (!StringUtil2.Tk(item.GetAttr("pagesize")) && !StringUtil2.Tk(item.GetAttr("pagesizeparam"))) {
					this.pageSize = StringUtil2.kW(item.GetAttr("pagesize"), 0);
					this.pageSizeParam = item.GetAttr("pagesizeparam");
				}
			} else {
				if (!StringUtil2.Tk(item.GetAttr("pageoffsetparam"))) {
					this.pagingMode = 1;
					// parts[0] becomes the offset parameter name, and an optional parts[1] is
					// passed to kW for startOffset. Without it the offset starts at 0.
					string[] parts = StringUtil2.LN(item.GetAttr("pageoffsetparam"), ";");
					this.pageParamName = parts[0];
					if (parts.Length > 1) {
						this.startOffset = StringUtil2.kW(parts[1], 1);
					} else {
						this.startOffset = 0;
					}
					this.pageSizeParam = item.GetAttr("pagesizeparam");
					this.pageSize = StringUtil2.kW(item.GetAttr("pagesize"), 0);
					// The page size is capped at the row limit only when a page size parameter is
					// sent with the request. Example: pagesize 500 with limit 100 sends 100.
					if (this.maxRows > 0 && this.pageSize > this.maxRows && !StringUtil2.Tk(this.pageSizeParam)) {
						this.pageSize = this.maxRows;
					}
					// This check runs after the cap, so it rejects only a pagesize that gave 0.
					if (this.pageSize == 0) {
						throw new MIRORELException("PagingInfo", "pagesize must be set to an integer greater than 0 representing the page size if pageoffsetparam is set.");
					}
					if (this.pageParamName.Length < 1) {
						throw new MIRORELException("PagingInfo", "pageoffsetparam must be the name of the api query parameter for specifying the offset.");
					}
				} else {
					if (!StringUtil2.Tk(item.GetAttr("pagenumberparam"))) {
						this.pagingMode = 3;
						string[] parts = StringUtil2.LN(item.GetAttr("pagenumberparam"), ";");
						this.pageParamName = parts[0];
						if (parts.Length > 1) {
							this.startOffset = StringUtil2.kW(parts[1], 1);
						} else {
							// Page numbers start at 1 by default, while offsets start at 0.
							this.startOffset = 1;
						}
						this.pageSizeParam = item.GetAttr("pagesizeparam");
						this.pageSize = StringUtil2.kW(item.GetAttr("pagesize"), 0);
						// In page-number mode pagesize is optional unless a page size parameter is
						// named.
						if (!StringUtil2.Tk(this.pageSizeParam) && this.pageSize == 0) {
							throw new MIRORELException("PagingInfo", "pagesize must be set to the desired page size if pagesizeparam is set.");
						}
					} else {
						if (!StringUtil2.Tk(item.GetAttr("pagetokenpath"))) {
							// A token path without a token parameter name is rejected before the
							// mode is set.
							if (StringUtil2.Tk(item.GetAttr("pagetokenparam"))) {
								throw new MIRORELException("PagingInfo", "pagetokenpath must be accompanied by pagetokenparam which specifies the query parameter name of the paging token input.");
							}
							this.pagingMode = 2;
							this.pageParamName = item.GetAttr("pagetokenparam");
							this.nextPagePath = item.GetAttr("pagetokenpath");
							if (this.pageParamName.Length < 1) {
								throw new MIRORELException("PagingInfo", "pagetokenparam must contain the query parameter name of the page token input.");
							}
							if (this.nextPagePath.Length < 1) {
								throw new MIRORELException("PagingInfo", "pagetokenpath must contain the xpath of the paging token output.");
							}
						} else {
							// This is the reverse check: a token parameter without a token path is
							// also rejected, and the pager stays in mode 0 if it passes.
							if (!StringUtil2.Tk(item.GetAttr("pagetokenparam")) && StringUtil2.Tk(item.GetAttr("pagetokenpath"))) {
								throw new MIRORELException("PagingInfo", "pagetokenparam must be accompanied by pagetokenpath which specifies the xpath of the paging token output.");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Prefixes are tested in this order. A path such as "$.next" gives 1, "header:Link" gives
		/// 3, "{x}" gives 2, and a bare name such as "page" gives 0.
		/// </summary>
		private int GetPathLocation(string path) {
			if (path.StartsWith("/") || path.StartsWith("$.")) {
				return 1;
			}
			if (path.StartsWith("header:")) {
				return 3;
			}
			if (path.StartsWith("{")) {
				return 2;
			}
			return 0;
		}

		/// <summary>
		/// In mode 4 Initialize never sets pageParamName, so there the parameter location comes
		/// from nextPagePath. Modes 1 to 3 always have pageParamName set.
		/// </summary>
		private void ResolveLocations() {
			if (this.pagingMode == 0) {
				return;
			}
			if (!StringUtil2.Tk(this.pageParamName)) {
				this.pageParamLocation = this.GetPathLocation(this.pageParamName);
			} else {
				if (!StringUtil2.Tk(this.nextPagePath)) {
					this.pageParamLocation = this.GetPathLocation(this.nextPagePath);
				}
			}
			if (!StringUtil2.Tk(this.pageSizeParam)) {
				this.pageSizeParamLocation = this.GetPathLocation(this.pageSizeParam);
			}
		}

		/// <summary>
		/// Registers attribute mappings so the response's next token or URL lands in rows@next.
		/// With row columns, a path starting with "/" still uses an element mapping and anything
		/// else becomes a row-column alias. Without row columns, element mappings are always used.
		/// </summary>
		private void MapTokenOutput(MelmeTro.MIRORELItem item, bool useRowColumns) {
			int location;
			if (useRowColumns) {
				if (this.nextPagePath.StartsWith("/")) {
					item.SetAttr("elementmappath#", this.nextPagePath);
					item.SetAttr("elementmapname#", "rows@next");
				} else {
					item.SetAttr("rowcolumnmapname#", "rows@next");
					item.SetAttr("rowcolumnmapalias#", this.nextPagePath);
				}
				// A has-more value in a header is pushed as a response header. Location 1 always
				// uses an element mapping, and other locations use the row-column alias.
				if (!StringUtil2.Tk(this.hasMorePath)) {
					location = this.hasMorePathLocation;
					if (location != 1) {
						if (location == 3) {
							item.SetAttr("pushresponseheader#", StringHelper.S(this.hasMorePath, 7));
						} else {
							item.SetAttr("rowcolumnmapname#", "hasmorepages");
							item.SetAttr("rowcolumnmapalias#", this.hasMorePath);
						}
					} else {
						item.SetAttr("elementmappath#", this.hasMorePath);
						item.SetAttr("elementmapname#", "hasmorepages");
					}
				}
			} else {
				item.SetAttr("elementmappath#", this.nextPagePath);
				item.SetAttr("elementmapname#", "rows@next");
				if (!StringUtil2.Tk(this.hasMorePath)) {
					location = this.hasMorePathLocation;
					// Without row columns, every has-more path other than a header uses an element
					// mapping.
					if (location == 3) {
						item.SetAttr("pushresponseheader#", StringHelper.S(this.hasMorePath, 7));
					} else {
						item.SetAttr("elementmappath#", this.hasMorePath);
						item.SetAttr("elementmapname#", "hasmorepages");
					}
				}
			}
		}

		/// <summary>
		/// Location 1 always maps through an element path, a header location pushes a response
		/// header, and other locations follow useRowColumns. Nothing is mapped when hasMorePath is
		/// unset.
		/// </summary>
		private void MapHasMoreOutput(MelmeTro.MIRORELItem item, bool useRowColumns) {
			int location;
			if (!StringUtil2.Tk(this.hasMorePath)) {
				location = this.hasMorePathLocation;
				if (location != 1) {
					if (location == 3) {
						item.SetAttr("pushresponseheader#", StringHelper.S(this.hasMorePath, 7));
					} else if (useRowColumns) {
						item.SetAttr("rowcolumnmapname#", "hasmorepages");
						item.SetAttr("rowcolumnmapalias#", this.hasMorePath);
					} else {
						item.SetAttr("elementmappath#", this.hasMorePath);
						item.SetAttr("elementmapname#", "hasmorepages");
					}
				} else {
					item.SetAttr("elementmappath#", this.hasMorePath);
					item.SetAttr("elementmapname#", "hasmorepages");
				}
			}
		}

		/// <summary>
		/// Mode 0 registers nothing. Modes 1 and 3 capture only the has-more flag, because their
		/// next offset is computed locally by AdvanceOffset.
		/// </summary>
		public void ApplyOutputMapping(MelmeTro.MIRORELItem item, bool useRowColumns) {
			switch (this.pagingMode) {
				case 2:
					if (StringUtil2.Tk(this.nextPagePath)) {
						throw new MIRORELException("PagingInfo", "The path to the paging token has not been set. This is set via pagetokenout for the rows@next attribute.");
					}
					this.MapTokenOutput(item, useRowColumns);
					break;
				case 1:
					MapHasMoreOutput(item, useRowColumns);
					break;
				case 3:
					MapHasMoreOutput(item, useRowColumns);
					break;
				case 4:
					if (StringUtil2.Tk(this.nextPagePath)) {
						throw new MIRORELException("PagingInfo", "The path to the next page url has not been set. This is set via pageurlpath for the rows@next attribute.");
					}
					// A next URL at a location-1 path is read from the body with the token
					// mapping. Any other location is pushed as a response header, with the
					// has-more flag mapped on its own.
					if (this.pageParamLocation == 1) {
						this.MapTokenOutput(item, useRowColumns);
					} else {
						item.SetAttr("pushresponseheader#", StringHelper.S(this.nextPagePath, 7));
						MapHasMoreOutput(item, useRowColumns);
					}
					break;
			}
		}

		/// <summary>
		/// Finds the next link in a header value. The header is split by EK on ','. The text before
		/// a rel="next" or rel='next' marker, located with IndexOf, is taken from the first entry
		/// that En accepts. If no entry matches, the last entry is used.
		/// </summary>
		private string ExtractNextLink(string header) {
			if (StringUtil2.Tk(header)) {
				return "";
			}
			string[] links = StringUtil2.EK(header, true, ',');
			header = "";
			foreach (string link in links) {
				if (StringUtil2.En(link, "; rel=\"next\"", false)) {
					header = StringHelper.S(link, 0, link.IndexOf("; rel=\"next\""));
					break;
				} else if (StringUtil2.En(link, "; rel='next'", false)) {
					header = StringHelper.S(link, 0, link.IndexOf("; rel='next'"));
					break;
				} else {
					header = link;
				}
			}
			if (StringUtil2.Tk(header)) {
				return "";
			}
			string m = "";
			// An absolute http or https URL is preferred, and a path starting with "/" is the
			// fallback. Within one pattern the last match wins. A surrounding '>' is left out
			// because it is not in the character class.
			foreach (string pattern in new string[] { "((https?)://[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])", "(/[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|])" }) {
				Regex rg = new Regex(pattern);
				foreach (Match match in rg.Matches(header)) {
					m = match.ToString();
				}
				if (!StringUtil2.Tk(m)) {
					return m;
				}
			}
			return m;
		}

		/// <summary>
		/// Called once per row. Token mode throws, and mode 0 does nothing.
		/// </summary>
		public void AdvanceOffset(MelmeTro.MIRORELItem item) {
			switch (this.pagingMode) {
				case 2:
					throw new MIRORELException("HttpadoPager", "SetOutputOffset is not used  with TOKEN type ");
				case 1:
					this.rowCount++;
					if (this.rowCount >= this.pageSize) {
						// Example: pageSize 100, currentOffset 0, initialOffset 0. With no limit,
						// the 100th row sets rows@next from 100. With limit 100, pageSize equals
						// 100 - 0 - 0, so no next offset is written because the limit is reached
						// exactly.
						if (this.maxRows == 0 || (this.maxRows > 0 && this.pageSize != this.maxRows - this.currentOffset - this.initialOffset)) {
							item.SetAttr("rows@next", StringUtil2.TE(this.currentOffset + this.pageSize));
						}
					}
					break;
				case 3:
					// With a page size, the next page number is set once a full page of rows is
					// counted. Without one, it is set on the first row unless rows@next already
					// holds a value, so any non-empty page moves on.
					if (this.pageSize > 0) {
						this.rowCount++;
						if (this.rowCount >= this.pageSize) {
							item.SetAttr("rows@next", StringUtil2.TE(this.currentOffset + 1));
						}
					} else {
						if (StringUtil2.Tk(item.GetAttr("rows@next"))) {
							item.SetAttr("rows@next", StringUtil2.TE(this.currentOffset + 1));
						}
					}
					break;
				case 4:
					// Only a header-borne next URL is handled here. A body-borne URL is captured
					// by the MapTokenOutput mapping instead.
					if (this.pageParamLocation != 3) {
						throw new MIRORELException("HttpadoPager", "SetOutputOffset is not used  with URL type passed via body");
					}
					string url = this.ExtractNextLink(item.GetAttr(this.nextPagePath));
					if (!StringUtil2.Tk(url)) {
						item.SetAttr("rows@next", url);
					}
					break;
			}
		}

		/// <summary>
		/// Must run before ApplyNextPageInput for each request, since that method sends the values
		/// loaded here.
		/// </summary>
		public void ReadInputOffset(MelmeTro.MIRORELContext context) {
			switch (this.pagingMode) {
				case 2:
					this.nextPageValue = context.GetInput("rows@next");
					break;
				case 1:
					// initialOffset is the second argument to kW here. If the result is 0 and the
					// configured start is positive, the start offset replaces it.
					this.currentOffset = StringUtil2.kW(context.GetInput("rows@next"), this.initialOffset);
					if (this.currentOffset == 0 && this.startOffset > 0) {
						this.currentOffset = this.startOffset;
					}
					// Resetting the row counter lets AdvanceOffset count the new page from zero.
					this.rowCount = 0;
					break;
				case 3:
					this.currentOffset = StringUtil2.kW(context.GetInput("rows@next"), this.startOffset);
					this.rowCount = 0;
					break;
				case 4:
					this.nextPageValue = context.GetInput("rows@next");
					break;
			}
		}

		/// <summary>
		/// Location 0 adds a plain name/value parameter, and location 1 edits the JSON body.
		/// Locations 2 and 3 throw, so a parameter name beginning with "{" or "header:" is rejected
		/// when sent.
		/// </summary>
		private void SetPageParam(MelmeTro.MIRORELItem item, string name, string value, int location, int category) {
			switch (location) {
				case 0:
					if (!StringUtil2.Tk(name)) {
						item.SetAttr("paramname#", name);
						item.SetAttr("paramvalue#", value);
					}
					break;
				case 1:
					JsonBodyEditor.SetJsonValue(item, name, value, category);
					break;
				default:
					throw new MIRORELException("httpadopager", "Paging location of " + location + " not supported.");
			}
		}

		/// <summary>
		/// n keeps the position so that names, values and categories stay aligned with the location
		/// being read. Location-0 entries are set at once. Location-1 entries are collected and
		/// passed to SetJsonValues in a single call after the loop, with the categories in the
		/// third queue.
		/// </summary>
		private void SetPageParams(MelmeTro.MIRORELItem item, ItemQueue<string> names, ItemQueue<string> values, ItemQueue<int> locations, ItemQueue<int> categories) {
			int n = -1;
			bool hasScriptQuery = false;
			ItemQueue<string> paramName = new ItemQueue<string>();
			ItemQueue<string> paramValue = new ItemQueue<string>();
			ItemQueue<int> paramLoc = new ItemQueue<int>();
			foreach (int location in locations) {
				n++;
				switch (location) {
					case 0:
						if (!StringUtil2.Tk(names.P(n))) {
							item.SetAttr("paramname#", names.P(n));
							item.SetAttr("paramvalue#", values.P(n));
						}
						break;
					case 1:
						hasScriptQuery = true;
						paramName.Add(names.P(n));
						paramValue.Add(values.P(n));
						paramLoc.Add(categories.P(n));
						break;
					default:
						throw new MIRORELException("httpadopager", "Paging location of " + location + " not supported.");
				}
			}
			if (hasScriptQuery) {
				JsonBodyEditor.SetJsonValues(item, paramName, paramValue, paramLoc);
			}
		}

		/// <summary>
		/// Writes the current page's inputs onto the outgoing item. Token mode sends the token with
		/// category F, and the numeric modes use iaj.
		/// </summary>
		public void ApplyNextPageInput(MelmeTro.MIRORELItem item) {
			switch (this.pagingMode) {
				case 2:
                    if (!StringUtil2.Tk(nextPageValue)) {
						this.SetPageParam(item, this.pageParamName, this.nextPageValue, this.pageParamLocation, JsonNodeKind<EmptyMarker>.F);
					}
					break;
				case 1:
					// When a page size parameter exists, the offset and the size go through
					// SetPageParams together, so both JSON body edits happen in one SetJsonValues
					// call.
					if (!StringUtil2.Tk(this.pageSizeParam)) {
						ItemQueue<string> paramName = new ItemQueue<string>();
						paramName.Add(this.pageParamName);
						ItemQueue<string> paramValue = new ItemQueue<string>();
						paramValue.Add(StringUtil2.TE(this.currentOffset));
						ItemQueue<int> paramLoc = new ItemQueue<int>();
						paramLoc.Add(this.pageParamLocation);
						ItemQueue<int> paramCategory = new ItemQueue<int>();
						paramCategory.Add(JsonNodeKind<EmptyMarker>.iaj);
						paramName.Add(this.pageSizeParam);
						paramValue.Add(StringUtil2.TE(this.pageSize));
						paramLoc.Add(this.pageSizeParamLocation);
						paramCategory.Add(JsonNodeKind<EmptyMarker>.iaj);
						this.SetPageParams(item, paramName, paramValue, paramLoc, paramCategory);
					} else {
						this.SetPageParam(item, this.pageParamName, StringUtil2.TE(this.currentOffset), this.pageParamLocation, JsonNodeKind<EmptyMarker>.iaj);
					}
					break;
				// The page-number branch is identical to the offset branch, except that
				// currentOffset holds a page number.
				case 3:
					if (!StringUtil2.Tk(this.pageSizeParam)) {
						ItemQueue<string> paramName = new ItemQueue<string>();
						paramName.Add(this.pageParamName);
						ItemQueue<string> paramValue = new ItemQueue<string>();
						paramValue.Add(StringUtil2.TE(this.currentOffset));
						ItemQueue<int> paramLoc = new ItemQueue<int>();
						paramLoc.Add(this.pageParamLocation);
						ItemQueue<int> paramCategory = new ItemQueue<int>();
						paramCategory.Add(JsonNodeKind<EmptyMarker>.iaj);
						paramName.Add(this.pageSizeParam);
						paramValue.Add(StringUtil2.TE(this.pageSize));
						paramLoc.Add(this.pageSizeParamLocation);
						paramCategory.Add(JsonNodeKind<EmptyMarker>.iaj);
						this.SetPageParams(item, paramName, paramValue, paramLoc, paramCategory);
					} else {
						this.SetPageParam(item, this.pageParamName, StringUtil2.TE(this.currentOffset), this.pageParamLocation, JsonNodeKind<EmptyMarker>.iaj);
					}
					break;
				case 4:
					// A non-null rows@next means this is a follow-up page. The base URL comes from
					// baseuri, or else from LE applied to the current uri, and is cached in
					// pageParamName for later pages.
					if (this.nextPageValue != null) {
						if (this.pageParamName == null) {
							if (!StringUtil2.Tk(item.GetAttr("baseuri"))) {
								this.pageParamName = item.GetAttr("baseuri");
							} else {
								string uri = item.GetAttr("uri");
								this.pageParamName = StringUtil2.LE(uri, true);
							}
						}
						if (!this.nextPageValue.StartsWith(this.pageParamName) && !StringUtil2.Ef(this.nextPageValue, "http://", true) && !StringUtil2.Ef(this.nextPageValue, "https://", true)) {
							try {
								this.nextPageValue = StringUtil2.kh(this.pageParamName, this.nextPageValue);
							} catch (Exception) {
								throw new MIRORELException("httpadopager", "failed to combine the base URL of " + this.pageParamName + " with the next page URL " + this.nextPageValue);
							}
						}
						item.SetAttr("uri", this.nextPageValue);
						// On follow-up pages the page size is resent only for locations 1 and 3.
						if (!StringUtil2.Tk(this.pageSizeParam) && this.pageSizeParamLocation != 0 && this.pageSizeParamLocation != 2) {
							this.SetPageParam(item, this.pageSizeParam, StringUtil2.TE(this.pageSize), this.pageSizeParamLocation, JsonNodeKind<EmptyMarker>.iaj);
						}
					} else {
						// On the first page, a positive page size is sent at any location, which
						// lets a location-0 query parameter appear in the initial request.
						if (this.pageSize > 0 && !StringUtil2.Tk(this.pageSizeParam)) {
							this.SetPageParam(item, this.pageSizeParam, StringUtil2.TE(this.pageSize), this.pageSizeParamLocation, JsonNodeKind<EmptyMarker>.iaj);
						}
					}
					break;
			}
		}
	}

	internal class PushPageTokenOperation:MIRORELOperation {
		public string Info() {
			return "";
		}

		/// <summary>
		/// Passes a pagetoken input that kd...
		/// </summary>
		public void Exec(MIRORELContext context) {
			string s = context.GetInput("pagetoken");
			if (StringUtil2.Tk(s)) {
				throw new TimeParseException("PageToken input is required when calling PushPageToken");
			}
			((IPageRequest)context.GetObject("PAGEPROVIDER")).nQe(s);
		}
	}

	internal class SleepOperation:MIRORELOperation {
		public string Info() {
			return "";
		}

		public void Exec(MIRORELContext context) {
			// kW is given -1 as its second argument, and any value that is not above zero is
			// rejected. The seconds are multiplied by 1000, so a Timeout of 3 passes 3000 to r.
			int timeout = StringUtil2.kW(context.GetInput("Timeout"), -1);
			if (timeout <= 0) {
				throw new TimeParseException("Sleep requires an integer timeout above zero");
			}
			StringUtil2.r(this, timeout * 1000);
		}
	}

	internal class ReleaseConnectionOperation:MIRORELOperation {
		public string Info() {
			return "";
		}

		/// <summary>
		/// A missing connection object is ignored rather than treated as an error.
		/// </summary>
		public void Exec(MIRORELContext context) {
			IDataSession cn = (IDataSession)context.GetObject("connection");
			if (cn != null) {
				cn.CloseSessionLimits();
			}
		}
	}

	/// <summary>
	/// GetOperationA returns the refresh variant and GetOperationB returns the initial
	/// authentication. The resolver applies only when the connection's authscheme is
	/// AwsCognitoBasic or AwsCognitoSrp, as checked by ki.
	/// </summary>
	internal class CognitoLoginProvider:IOperationResolver {
		public MIRORELOperation GetOperationB() {
			return new CognitoTokenOperation(false);
		}

		public MIRORELOperation GetOperationA() {
			return new CognitoTokenOperation(true);
		}

		public bool CanResolveOperation(IDataConnection cn) {
			return StringUtil2.ki(new string[] { "AwsCognitoBasic", "AwsCognitoSrp" }, cn.GetConnectionProperty("authscheme"));
		}

		private sealed class CognitoTokenOperation : MIRORELOperation {
			private readonly bool useRefreshToken;

			/// <summary>
			/// The parameterless form behaves like a fresh authentication, not a refresh.
			/// </summary>
			public CognitoTokenOperation() {
				this.useRefreshToken = false;
			}
			public CognitoTokenOperation(bool refreshToken) {
				this.useRefreshToken = refreshToken;
			}

			/// <summary>
			/// The tokens from the authenticator are stored on the connection under the
			/// underscore-prefixed properties. They are also formatted into the credentialstoken
			/// output attribute, along with credentialsexpiresin, before PushItem emits the output
			/// item.
			/// </summary>
			public void Exec(MIRORELContext ctx) {
				IConnection cn = (IConnection)ctx.GetObject("connection");
				CognitoAuthenticator request = new CognitoAuthenticator(cn);
				if (useRefreshToken) {
					request.RefreshTokens();
				} else {
					request.Authenticate();
				}
				cn.SetConnectionProperty("_accessToken", request.GetAccessToken());
				cn.SetConnectionProperty("_idToken", request.GetIdToken());
				cn.SetConnectionProperty("_refreshToken", request.GetRefreshToken());
				ctx.GetOutputItem().SetAttr("credentialsexpiresin", request.GetExpiresIn().ToString());
				ctx.GetOutputItem().SetAttr("credentialstoken", StringUtil2.ut("_accessToken={0};_idToken={1};_refreshToken={2};",
					new string[] { request.GetAccessToken(), request.GetIdToken(), request.GetRefreshToken() }));
				ctx.PushItem();
			}

			public string Info() {
				return null;
			}
		}
	}

	/// <summary>
	/// Holds shared response paths and namespace declarations for error parsing. The private
	/// constructor prevents instances, and the members are public static fields that callers can
	/// reassign.
	/// </summary>
	internal class AmazonErrorPaths {
		private AmazonErrorPaths() {
		}

		public static string[] ErrorCodePaths = new string[] { "/ErrorResponse/Error/Code" };
		public static string[] ErrorMessagePaths = new string[] { "/ErrorResponse/Error/Message" };
		public static string[] JsonMessagePaths = new string[] { "/json/Message" };
		public static string PrefixedNamespace = "<ns prefix='amz' name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
		public static string DefaultNamespace = "<ns name='http://www.melmetro.com/ns?AmazonOps/v1/'/>";
	}

	/// <summary>
	/// Only GetOperationB supplies an operation, and GetOperationA returns null. The resolver
	/// applies only when ShouldAssumeRole accepts the connection.
	/// </summary>
	internal class SessionCredentialsProvider:IOperationResolver {
			public MIRORELOperation GetOperationB() {
				return new CopyCredentialsOperation();
			}

			public MIRORELOperation GetOperationA() {
				return null;
			}

			public bool CanResolveOperation(IDataConnection connection) {
				return AwsCredentialResolver.ShouldAssumeRole((IConnection)connection);
			}

			public sealed class CopyCredentialsOperation:MIRORELOperation {
				/// <summary>
				/// Works on a new item filled from the input item by Ji. The UseOriginalCredentials
				/// flag is set before ResolveCredentials, and the role is assumed and stored unless
				/// the BypassTemporaryCreds option is true.
				/// </summary>
				public void Exec(MIRORELContext context) {
					IConnection connection = (IConnection)context.GetObject("connection");
					MIRORELItem item = context.CreateItem();
					StringUtil2.Ji(context.GetInputItem(), item, false);
					item.SetAttr("UseOriginalCredentials", "true");
					AwsCredentialResolver.ResolveCredentials(item, connection);
					if (!connection.GetBoolOption("BypassTemporaryCreds", false)) {
						AwsCredentialResolver.AssumeRoleAndStore(context, connection, item);
					}
				}

				public string Info() {
					return null;
				}
			}
	}

	/// <summary>
	/// Maps fixed English messages to Japanese text. The table is filled once in the constructor,
	/// and the static Instance is shared by FormatMessage and CreateException.
	/// </summary>
	internal class LocalizedMessages:ITextMatcher {
		private VariableDictionary<string, string> translations;

		protected internal LocalizedMessages() {
			this.translations = new VariableDictionary<string, string>();
			this.translations.S("SELECT statement was not specified.", "SELECTステートメントが指定されていません。");
			this.translations.S("No items found.", "項目が見つかりませんでした。");
			this.translations.S("You must input an equal number of AttributeDefinitions_AttributeName and AttributeDefinitions_AttributeType.", "attributedefinitions_attributenameとattributedefinitions_attributetypeの同数を入力する必要があります。");
			this.translations.S("An equal number of inputs for each of the GlobalSecondaryIndexes must be specified.", "各GlobalSecondaryIndexesに対して同数の入力を指定する必要があります。");
			this.translations.S("At least one primary key must be specified and no more than two can be specified. If more keys are needed, insert them as GlobalSecondaryIndexes or LocalSecondaryIndexes.", "1個以上のプライマリキーを指定する必要がありますが、2個以上のプライマリキーを指定できません。2個以上のキーが必要な場合は、GlobalSecondaryIndexesまたはLocalSecondaryIndexesとしてご入力ください。");
			this.translations.S("An equal number of primary attribute names and key types must be specified.", "プライマリ属性名とキー型の同数を指定する必要があります。");
			this.translations.S("An equal number of inputs for each of the LocalSecondaryIndexes must be specified.", "各LocalSecondaryIndexesに対して同数の入力を指定する必要があります。");
			this.translations.S("The input value type of {0} is invalid. Only the value types of B, BS, S, SS, N, and NS are available.", "入力した{0}の値型は無効です。B、BS、S、SS、N、NSの値型だけが利用可能です。");
			this.translations.S("At least one attribute must be specified. A value and value type must be specified for each input attribute.", "1つ以上の属性を指定する必要があります。入力した各属性に対する値と値型を指定する必要があります。");
			this.translations.S("A value and value type must be specified for each input ExclusiveStartKey.", "入力した各exclusivestartkeyに対する値と値型を指定する必要があります。");
			this.translations.S("Both ReadCapacityUnits and WriteCapacityUnits must be specified in order to update Provisioned Throughput for the table.", "テーブル用のProvisioned Throughputを更新するには、ReadCapacityUnitsとWriteCapacityUnitsの両方を指定する必要があります。");
			this.translations.S("This operation is not supported for the GAE platform.", "この動作はGAEプラットフォームでサポートされていません。");
			this.translations.S("Invalid sort option", "無効なソートオプション。");
			this.translations.S("Sort option cannot be inverted", "ソートオプションを反転できません。");
			this.translations.S("The number of input parameter names (param_name) must match the number of parameter values (param_value)", "パラメーター名（param_name）のエントリ数はパラメーター値（param_value）のエントリ数と同じでなければなりません。");
			this.translations.S("Unable to determine the name of the temporary table used to perform the batch operation.", "バッチ操作の実行に使用する一時テーブルの名前を特定できません。");
			this.translations.S("An Access Key must be specified.", "アクセスキーを指定する必要があります。");
			this.translations.S("A Secret Key must be specified.", "シークレットキーを指定する必要があります。");
			this.translations.S("Invalid JSON input for the column {0}. Input the array in JSON format with no child elements.", "列{0}のJSON入力が無効です。子要素を持たないJSON形式の配列を入力してください。");
			this.translations.S("Multiple values returned for a single-value column.", "単一値の列に対して複数の値が返されました。");
			this.translations.S("OR is not available: DynamoDB supports combining conditions with only the AND operator.", "OR演算子は使用できません。DynamoDBは、AND演算子を使用した条件の組み合わせだけをサポートします。");
			this.translations.S("An array column must be filtered by the CONTAINS or BETWEEN keyword.", "配列列は、CONTAINSまたはBETWEENキーワードによってフィルター処理する必要があります。");
			this.translations.S("No tables found. Please check your connection settings.", "テーブルがありません。接続設定を確認してください。");
			this.translations.S("The conditions for an update must use the = or IS operator. More advanced conditions are not supported by DynamoDB.", "更新の条件には、=またはIS演算子を使用する必要があります。DynamoDBは、これより高度な条件をサポートしていません。");
			// This entry maps the unknown-region message to the same English text.
			this.translations.S("Unknown region [{0}], please select one of the following: [{1}].", "Unknown region [{0}], please select one of the following: [{1}].");
		}

		/// <summary>
		/// Translation happens only for Messages.AlternateCulture and only when N returns a value
		/// that Tk does not flag. Every other case returns the input text unchanged.
		/// </summary>
		public string MatchText(string culture, string text) {
			string s = text;
			if (culture.Equals(Messages.AlternateCulture)) {
				string pattern = this.translations.N(text);
				if (!StringUtil2.Tk(pattern)) {
					s = pattern;
				}
			}
			return s;
		}

		public static string FormatMessage(string message, params object[] args) {
			return Messages.GetMessage(Instance, message, args);
		}

		public static MelmeTro.MIRORELException CreateException(string code, string message, params object[] args) {
			return Messages.CreateException(Instance, code, message, args);
		}

		/// <summary>
		/// Created when the type is initialized, so the table is built once and reused by both
		/// static helpers.
		/// </summary>
		public static LocalizedMessages Instance = new LocalizedMessages();
	}
}
