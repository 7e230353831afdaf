/*
 * Holds the 25 connection settings of one data source in properties inherited from SyncStore, and
 * lets callers reset, read, change, list and export them by name. Run writes every default at
 * once. Contains writes the same default for one named setting. Each setting has a spaced display
 * name and an unspaced name. GetNames lists the spaced forms, Remove and GetValue accept either
 * form, TryGetValue and TrySetValue compare against lowercase unspaced literals, and Attach keys
 * its entries by the mixed-case unspaced form. Because every method reads or writes the same
 * inherited properties, a value stored by TrySetValue is what TryGetValue returns and what Attach
 * copies out.
 */
using System;

namespace DataAccess {
    /// <summary>
    /// The inherited property names do not match the setting names, and only the branches below tie
    /// them together: Title carries Api Version, Weight carries Max Rows, Limit carries Pagesize,
    /// Tenant carries Report Type and Counter carries Timeout. A setting added or renamed here must
    /// change in Run, Contains, GetNames, Remove, TryGetValue, TrySetValue, GetValue and Attach
    /// together, or the methods will disagree about which names exist.
    /// </summary>
    internal sealed class GoogleAnalytics4Settings : SyncStore {
        /// <summary>
        /// Assigns all 25 defaults in one pass and returns nothing. The values here must stay equal
        /// to those Contains assigns one at a time, because the defaults are written out in both
        /// places and nowhere else.
        /// </summary>
        public override void Run() {
            // Api Version default. Contains("Api Version") writes this same "V4", and TryGetValue
            // returns it under "apiversion".
            this.Title = "V4";
            this.Description = "Auto";
            this.Owner = "";
            // Default Filter is held as one string, and the single quotes around Today are part of
            // the value. Attach passes the whole text on unchanged, and TrySetValue replaces it
            // whole, without parsing it.
            this.Host = "EndDate='Today'";
            // Ignore Permissions Exception is one of the four boolean settings. The other three
            // are IsVisible, IsConnected and IsDirty. Attach writes each of them as "True" or
            // "False".
            this.IsEnabled = false;
            this.IsVisible = true;
            // Max Rows defaults to -1, which Attach writes as the text "-1". TrySetValue only
            // accepts values that Convert.ToInt32 can convert for this setting.
            this.Weight = -1;
            this.Comment = "";
            this.Tag = "";
            // OAuth JWT Cert Subject defaults to "*", unlike the other OAuth JWT string settings,
            // which default to an empty string.
            this.Alias = "*";
            // OAuth JWT Cert Type is stored in Locale. This value is the one Contains("OAuth JWT
            // Cert Type") restores.
            this.Locale = "GOOGLEJSONBLOB";
            this.Format = "";
            this.Encoding = "";
            // Pagesize defaults to 10000 and is kept as an integer. Attach turns it into the text
            // "10000", and TrySetValue("pagesize", "500") stores 500.
            this.Limit = 10000;
            this.Filter = "";
            this.Pattern = "";
            this.Context = "";
            // Report Type is stored in Tenant, and Sampling Level on the next line is stored in
            // Destination. Both are plain strings, so TrySetValue stores any text without checking
            // it against a list of values.
            this.Tenant = "RealtimeReports";
            this.Destination = "DEFAULT";
            this.Channel = "GoogleAnalytics4";
            this.Handle = "";
            this.IsConnected = true;
            // Timeout is stored in Counter as an integer defaulting to 60. No unit appears
            // anywhere in this class.
            this.Counter = 60;
            this.IsDirty = false;
            // Verbosity is stored as the string "1", not as a number. TrySetValue passes any value
            // through Convert.ToString, so an int 3 arrives here as "3".
            this.Stamp = "1";
        }

        /// <summary>
        /// Resets one setting to its Run default when f equals that setting's spaced display name,
        /// and returns true. Any other name returns false and changes nothing. Only the spaced form
        /// is tested, so "Max Rows" resets Weight to -1 but "MaxRows" does not, even though Remove
        /// and GetValue accept both forms.
        /// </summary>
        public override bool Contains(string f) {
            // The tests run as a fixed chain, so the first matching name decides the branch. A
            // name that matches nothing is compared against all 25 literals before false comes
            // back.
            bool flag = StringUtil3.Compare(f, "Api Version") == 0;
            bool result;
            if(flag) {
                this.Title = "V4";
                result = true;
            } else {
                bool flag2 = StringUtil3.Compare(f, "Auth Scheme") == 0;
                if(flag2) {
                    this.Description = "Auto";
                    result = true;
                } else {
                    bool flag3 = StringUtil3.Compare(f, "Browsable Schemas") == 0;
                    if(flag3) {
                        this.Owner = "";
                        result = true;
                    } else {
                        bool flag4 = StringUtil3.Compare(f, "Default Filter") == 0;
                        if(flag4) {
                            // Restores the quoted filter text exactly as Run sets it. A filter
                            // supplied earlier through TrySetValue("defaultfilter", ...) is
                            // overwritten.
                            this.Host = "EndDate='Today'";
                            result = true;
                        } else {
                            bool flag5 = StringUtil3.Compare(f, "Ignore Permissions Exception") == 0;
                            if(flag5) {
                                this.IsEnabled = false;
                                result = true;
                            } else {
                                bool flag6 = StringUtil3.Compare(f, "Include Empty Rows") == 0;
                                if(flag6) {
                                    this.IsVisible = true;
                                    result = true;
                                } else {
                                    bool flag7 = StringUtil3.Compare(f, "Max Rows") == 0;
                                    if(flag7) {
                                        // Resets Max Rows to -1, the same value Run assigns, so
                                        // Contains("Max Rows") followed by TryGetValue("maxrows",
                                        // out k) yields k as -1.
                                        this.Weight = -1;
                                        result = true;
                                    } else {
                                        bool flag8 = StringUtil3.Compare(f, "OAuth JWT Cert") == 0;
                                        if(flag8) {
                                            this.Comment = "";
                                            result = true;
                                        } else {
                                            // "OAuth JWT Cert Password" has its own branch
                                            // separate from "OAuth JWT Cert" above. Each resets a
                                            // different property, Tag here and Comment there, both
                                            // to an empty string.
                                            bool flag9 = StringUtil3.Compare(f, "OAuth JWT Cert Password") == 0;
                                            if(flag9) {
                                                this.Tag = "";
                                                result = true;
                                            } else {
                                                bool flag10 = StringUtil3.Compare(f, "OAuth JWT Cert Subject") == 0;
                                                if(flag10) {
                                                    this.Alias = "*";
                                                    result = true;
                                                } else {
                                                    bool flag11 = StringUtil3.Compare(f, "OAuth JWT Cert Type") == 0;
                                                    if(flag11) {
                                                        this.Locale = "GOOGLEJSONBLOB";
                                                        result = true;
                                                    } else {
                                                        bool flag12 = StringUtil3.Compare(f, "OAuth JWT Issuer") == 0;
                                                        if(flag12) {
                                                            this.Format = "";
                                                            result = true;
                                                        } else {
                                                            bool flag13 = StringUtil3.Compare(f, "OAuth JWT Subject") == 0;
                                                            if(flag13) {
                                                                this.Encoding = "";
                                                                result = true;
                                                            } else {
                                                                bool flag14 = StringUtil3.Compare(f, "Pagesize") == 0;
                                                                if(flag14) {
                                                                    // Pagesize goes back to 10000 even after TrySetValue
                                                                    // changed it, so this call discards any page size
                                                                    // the caller stored.
                                                                    this.Limit = 10000;
                                                                    result = true;
                                                                } else {
                                                                    bool flag15 = StringUtil3.Compare(f, "Profile") == 0;
                                                                    if(flag15) {
                                                                        this.Filter = "";
                                                                        result = true;
                                                                    } else {
                                                                        bool flag16 = StringUtil3.Compare(f, "Property Id") == 0;
                                                                        if(flag16) {
                                                                            this.Pattern = "";
                                                                            result = true;
                                                                        } else {
                                                                            bool flag17 = StringUtil3.Compare(f, "Pseudo Columns") == 0;
                                                                            if(flag17) {
                                                                                this.Context = "";
                                                                                result = true;
                                                                            } else {
                                                                                bool flag18 = StringUtil3.Compare(f, "Report Type") == 0;
                                                                                if(flag18) {
                                                                                    // Report Type resets to "RealtimeReports", and
                                                                                    // Sampling Level in the next test resets to
                                                                                    // "DEFAULT". Both are the same strings Run writes.
                                                                                    this.Tenant = "RealtimeReports";
                                                                                    result = true;
                                                                                } else {
                                                                                    bool flag19 = StringUtil3.Compare(f, "Sampling Level") == 0;
                                                                                    if(flag19) {
                                                                                        this.Destination = "DEFAULT";
                                                                                        result = true;
                                                                                    } else {
                                                                                        bool flag20 = StringUtil3.Compare(f, "Schema") == 0;
                                                                                        if(flag20) {
                                                                                            this.Channel = "GoogleAnalytics4";
                                                                                            result = true;
                                                                                        } else {
                                                                                            bool flag21 = StringUtil3.Compare(f, "SSL Server Cert") == 0;
                                                                                            if(flag21) {
                                                                                                this.Handle = "";
                                                                                                result = true;
                                                                                            } else {
                                                                                                bool flag22 = StringUtil3.Compare(f, "Support Enhanced SQL") == 0;
                                                                                                if(flag22) {
                                                                                                    this.IsConnected = true;
                                                                                                    result = true;
                                                                                                } else {
                                                                                                    bool flag23 = StringUtil3.Compare(f, "Timeout") == 0;
                                                                                                    if(flag23) {
                                                                                                        // Timeout resets Counter to 60. As with every
                                                                                                        // branch, the value is assigned, not compared, so
                                                                                                        // calling this twice leaves the same result.
                                                                                                        this.Counter = 60;
                                                                                                        result = true;
                                                                                                    } else {
                                                                                                        bool flag24 = StringUtil3.Compare(f, "Use Resource Quotas") == 0;
                                                                                                        if(flag24) {
                                                                                                            this.IsDirty = false;
                                                                                                            result = true;
                                                                                                        } else {
                                                                                                            // The last test in the chain. Its flag becomes the
                                                                                                            // result directly, so a matching "Verbosity" returns
                                                                                                            // true after resetting Stamp, and an unknown name
                                                                                                            // falls through here to false with no property
                                                                                                            // touched.
                                                                                                            bool flag25 = StringUtil3.Compare(f, "Verbosity") == 0;
                                                                                                            if(flag25) {
                                                                                                                this.Stamp = "1";
                                                                                                            }
                                                                                                            result = flag25;
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a new list on every call, so a caller can sort or change it without affecting
        /// later calls. It holds the 25 spaced display names in the same order as the tests in the
        /// other methods. Contains accepts these names as they are, while TryGetValue and
        /// TrySetValue compare against lowercase unspaced literals instead.
        /// </summary>
        public override System.Collections.Generic.List<string> GetNames() {
            return new System.Collections.Generic.List<string> {
                "Api Version",
                "Auth Scheme",
                "Browsable Schemas",
                "Default Filter",
                "Ignore Permissions Exception",
                "Include Empty Rows",
                "Max Rows",
                "OAuth JWT Cert",
                "OAuth JWT Cert Password",
                "OAuth JWT Cert Subject",
                "OAuth JWT Cert Type",
                "OAuth JWT Issuer",
                "OAuth JWT Subject",
                "Pagesize",
                "Profile",
                "Property Id",
                "Pseudo Columns",
                "Report Type",
                "Sampling Level",
                "Schema",
                "SSL Server Cert",
                "Support Enhanced SQL",
                "Timeout",
                "Use Resource Quotas",
                "Verbosity"
            };
        }

        /// <summary>
        /// Touches no property and removes nothing. It returns true when f matches either the
        /// unspaced or the spaced name of one of the 25 settings, and false otherwise. For example,
        /// both "ReportType" and "Report Type" give true, and a name outside the list gives false.
        /// </summary>
        public override bool Remove(string f) {
            // Each test pairs the unspaced form with the spaced display form, so callers may use
            // either spelling. GetValue uses the same pairs to map a name to its display form.
            bool flag = StringUtil3.Compare(f, "ApiVersion") == 0 || StringUtil3.Compare(f, "Api Version") == 0;
            bool result;
            if(flag) {
                result = true;
            } else {
                bool flag2 = StringUtil3.Compare(f, "AuthScheme") == 0 || StringUtil3.Compare(f, "Auth Scheme") == 0;
                if(flag2) {
                    result = true;
                } else {
                    bool flag3 = StringUtil3.Compare(f, "BrowsableSchemas") == 0 || StringUtil3.Compare(f, "Browsable Schemas") == 0;
                    if(flag3) {
                        result = true;
                    } else {
                        bool flag4 = StringUtil3.Compare(f, "DefaultFilter") == 0 || StringUtil3.Compare(f, "Default Filter") == 0;
                        if(flag4) {
                            result = true;
                        } else {
                            bool flag5 = StringUtil3.Compare(f, "IgnorePermissionsException") == 0 || StringUtil3.Compare(f, "Ignore Permissions Exception") == 0;
                            if(flag5) {
                                result = true;
                            } else {
                                bool flag6 = StringUtil3.Compare(f, "IncludeEmptyRows") == 0 || StringUtil3.Compare(f, "Include Empty Rows") == 0;
                                if(flag6) {
                                    result = true;
                                } else {
                                    bool flag7 = StringUtil3.Compare(f, "MaxRows") == 0 || StringUtil3.Compare(f, "Max Rows") == 0;
                                    if(flag7) {
                                        result = true;
                                    } else {
                                        bool flag8 = StringUtil3.Compare(f, "OAuthJWTCert") == 0 || StringUtil3.Compare(f, "OAuth JWT Cert") == 0;
                                        if(flag8) {
                                            result = true;
                                        } else {
                                            bool flag9 = StringUtil3.Compare(f, "OAuthJWTCertPassword") == 0 || StringUtil3.Compare(f, "OAuth JWT Cert Password") == 0;
                                            if(flag9) {
                                                result = true;
                                            } else {
                                                bool flag10 = StringUtil3.Compare(f, "OAuthJWTCertSubject") == 0 || StringUtil3.Compare(f, "OAuth JWT Cert Subject") == 0;
                                                if(flag10) {
                                                    result = true;
                                                } else {
                                                    bool flag11 = StringUtil3.Compare(f, "OAuthJWTCertType") == 0 || StringUtil3.Compare(f, "OAuth JWT Cert Type") == 0;
                                                    if(flag11) {
                                                        result = true;
                                                    } else {
                                                        bool flag12 = StringUtil3.Compare(f, "OAuthJWTIssuer") == 0 || StringUtil3.Compare(f, "OAuth JWT Issuer") == 0;
                                                        if(flag12) {
                                                            result = true;
                                                        } else {
                                                            bool flag13 = StringUtil3.Compare(f, "OAuthJWTSubject") == 0 || StringUtil3.Compare(f, "OAuth JWT Subject") == 0;
                                                            if(flag13) {
                                                                result = true;
                                                            } else {
                                                                // Pagesize is spelled the same in both forms, so
                                                                // both operands compare one literal and act as a
                                                                // single test. The same holds below for Profile,
                                                                // Schema, Timeout and Verbosity.
                                                                bool flag14 = StringUtil3.Compare(f, "Pagesize") == 0 || StringUtil3.Compare(f, "Pagesize") == 0;
                                                                if(flag14) {
                                                                    result = true;
                                                                } else {
                                                                    bool flag15 = StringUtil3.Compare(f, "Profile") == 0 || StringUtil3.Compare(f, "Profile") == 0;
                                                                    if(flag15) {
                                                                        result = true;
                                                                    } else {
                                                                        bool flag16 = StringUtil3.Compare(f, "PropertyId") == 0 || StringUtil3.Compare(f, "Property Id") == 0;
                                                                        if(flag16) {
                                                                            result = true;
                                                                        } else {
                                                                            bool flag17 = StringUtil3.Compare(f, "PseudoColumns") == 0 || StringUtil3.Compare(f, "Pseudo Columns") == 0;
                                                                            if(flag17) {
                                                                                result = true;
                                                                            } else {
                                                                                bool flag18 = StringUtil3.Compare(f, "ReportType") == 0 || StringUtil3.Compare(f, "Report Type") == 0;
                                                                                if(flag18) {
                                                                                    result = true;
                                                                                } else {
                                                                                    bool flag19 = StringUtil3.Compare(f, "SamplingLevel") == 0 || StringUtil3.Compare(f, "Sampling Level") == 0;
                                                                                    if(flag19) {
                                                                                        result = true;
                                                                                    } else {
                                                                                        bool flag20 = StringUtil3.Compare(f, "Schema") == 0 || StringUtil3.Compare(f, "Schema") == 0;
                                                                                        if(flag20) {
                                                                                            result = true;
                                                                                        } else {
                                                                                            bool flag21 = StringUtil3.Compare(f, "SSLServerCert") == 0 || StringUtil3.Compare(f, "SSL Server Cert") == 0;
                                                                                            if(flag21) {
                                                                                                result = true;
                                                                                            } else {
                                                                                                bool flag22 = StringUtil3.Compare(f, "SupportEnhancedSQL") == 0 || StringUtil3.Compare(f, "Support Enhanced SQL") == 0;
                                                                                                if(flag22) {
                                                                                                    result = true;
                                                                                                } else {
                                                                                                    bool flag23 = StringUtil3.Compare(f, "Timeout") == 0 || StringUtil3.Compare(f, "Timeout") == 0;
                                                                                                    if(flag23) {
                                                                                                        result = true;
                                                                                                    } else {
                                                                                                        bool flag24 = StringUtil3.Compare(f, "UseResourceQuotas") == 0 || StringUtil3.Compare(f, "Use Resource Quotas") == 0;
                                                                                                        if(flag24) {
                                                                                                            result = true;
                                                                                                        } else {
                                                                                                            // The final flag is returned as is, so true only for
                                                                                                            // "Verbosity" and false for any name not matched
                                                                                                            // higher in the chain.
                                                                                                            bool flag25 = StringUtil3.Compare(f, "Verbosity") == 0 || StringUtil3.Compare(f, "Verbosity") == 0;
                                                                                                            result = flag25;
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads one setting into k and returns true when f matches one of the lowercase unspaced
        /// literals below. k holds the property as stored: booleans for the four flag settings,
        /// integers for Max Rows, Pagesize and Timeout, and strings for the other 18. Callers must
        /// therefore cast k by setting rather than assume one type.
        /// </summary>
        public override bool TryGetValue(string f, out object k) {
            // Assigning null first gives the out parameter a value on every path. An unrecognised
            // name therefore returns false with k still null, not with an old value.
            k = null;
            // The literals here are lowercase and unspaced, unlike the spaced ones Contains uses
            // and the mixed-case ones Remove, GetValue and Attach use. A caller moving names
            // between these methods must pass the matching form.
            bool flag = StringUtil3.Compare(f, "apiversion") == 0;
            bool result;
            if(flag) {
                k = this.Title;
                result = true;
            } else {
                bool flag2 = StringUtil3.Compare(f, "authscheme") == 0;
                if(flag2) {
                    k = this.Description;
                    result = true;
                } else {
                    bool flag3 = StringUtil3.Compare(f, "browsableschemas") == 0;
                    if(flag3) {
                        k = this.Owner;
                        result = true;
                    } else {
                        bool flag4 = StringUtil3.Compare(f, "defaultfilter") == 0;
                        if(flag4) {
                            k = this.Host;
                            result = true;
                        } else {
                            bool flag5 = StringUtil3.Compare(f, "ignorepermissionsexception") == 0;
                            if(flag5) {
                                // IsEnabled is boxed into k as a bool, so
                                // TryGetValue("ignorepermissionsexception", out k) right after Run
                                // yields false, not the text "False" that Attach would write.
                                k = this.IsEnabled;
                                result = true;
                            } else {
                                bool flag6 = StringUtil3.Compare(f, "includeemptyrows") == 0;
                                if(flag6) {
                                    k = this.IsVisible;
                                    result = true;
                                } else {
                                    bool flag7 = StringUtil3.Compare(f, "maxrows") == 0;
                                    if(flag7) {
                                        // Weight is boxed as an integer, so right after Run this
                                        // branch yields -1.
                                        k = this.Weight;
                                        result = true;
                                    } else {
                                        bool flag8 = StringUtil3.Compare(f, "oauthjwtcert") == 0;
                                        if(flag8) {
                                            k = this.Comment;
                                            result = true;
                                        } else {
                                            bool flag9 = StringUtil3.Compare(f, "oauthjwtcertpassword") == 0;
                                            if(flag9) {
                                                k = this.Tag;
                                                result = true;
                                            } else {
                                                bool flag10 = StringUtil3.Compare(f, "oauthjwtcertsubject") == 0;
                                                if(flag10) {
                                                    k = this.Alias;
                                                    result = true;
                                                } else {
                                                    bool flag11 = StringUtil3.Compare(f, "oauthjwtcerttype") == 0;
                                                    if(flag11) {
                                                        k = this.Locale;
                                                        result = true;
                                                    } else {
                                                        bool flag12 = StringUtil3.Compare(f, "oauthjwtissuer") == 0;
                                                        if(flag12) {
                                                            k = this.Format;
                                                            result = true;
                                                        } else {
                                                            bool flag13 = StringUtil3.Compare(f, "oauthjwtsubject") == 0;
                                                            if(flag13) {
                                                                k = this.Encoding;
                                                                result = true;
                                                            } else {
                                                                bool flag14 = StringUtil3.Compare(f, "pagesize") == 0;
                                                                if(flag14) {
                                                                    // Limit is returned as the integer 10000 after Run,
                                                                    // or as whatever Convert.ToInt32 produced in the
                                                                    // latest TrySetValue("pagesize", ...).
                                                                    k = this.Limit;
                                                                    result = true;
                                                                } else {
                                                                    bool flag15 = StringUtil3.Compare(f, "profile") == 0;
                                                                    if(flag15) {
                                                                        k = this.Filter;
                                                                        result = true;
                                                                    } else {
                                                                        bool flag16 = StringUtil3.Compare(f, "propertyid") == 0;
                                                                        if(flag16) {
                                                                            k = this.Pattern;
                                                                            result = true;
                                                                        } else {
                                                                            bool flag17 = StringUtil3.Compare(f, "pseudocolumns") == 0;
                                                                            if(flag17) {
                                                                                k = this.Context;
                                                                                result = true;
                                                                            } else {
                                                                                bool flag18 = StringUtil3.Compare(f, "reporttype") == 0;
                                                                                if(flag18) {
                                                                                    k = this.Tenant;
                                                                                    result = true;
                                                                                } else {
                                                                                    bool flag19 = StringUtil3.Compare(f, "samplinglevel") == 0;
                                                                                    if(flag19) {
                                                                                        k = this.Destination;
                                                                                        result = true;
                                                                                    } else {
                                                                                        bool flag20 = StringUtil3.Compare(f, "schema") == 0;
                                                                                        if(flag20) {
                                                                                            k = this.Channel;
                                                                                            result = true;
                                                                                        } else {
                                                                                            bool flag21 = StringUtil3.Compare(f, "sslservercert") == 0;
                                                                                            if(flag21) {
                                                                                                k = this.Handle;
                                                                                                result = true;
                                                                                            } else {
                                                                                                bool flag22 = StringUtil3.Compare(f, "supportenhancedsql") == 0;
                                                                                                if(flag22) {
                                                                                                    k = this.IsConnected;
                                                                                                    result = true;
                                                                                                } else {
                                                                                                    bool flag23 = StringUtil3.Compare(f, "timeout") == 0;
                                                                                                    if(flag23) {
                                                                                                        // Counter is returned as the integer 60 after Run or
                                                                                                        // after Contains("Timeout").
                                                                                                        k = this.Counter;
                                                                                                        result = true;
                                                                                                    } else {
                                                                                                        bool flag24 = StringUtil3.Compare(f, "useresourcequotas") == 0;
                                                                                                        if(flag24) {
                                                                                                            k = this.IsDirty;
                                                                                                            result = true;
                                                                                                        } else {
                                                                                                            // The last test. Its flag is the result, and k keeps
                                                                                                            // the null set at the top when nothing matched.
                                                                                                            bool flag25 = StringUtil3.Compare(f, "verbosity") == 0;
                                                                                                            if(flag25) {
                                                                                                                k = this.Stamp;
                                                                                                            }
                                                                                                            result = flag25;
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Converts k to the type of the named setting and stores it, returning true, or returns
        /// false for an unknown name. A flat else-if chain in the same order as the other methods
        /// replaces their nesting. Conversion errors are not caught: Convert.ToInt32("abc") throws
        /// FormatException, and Convert.ToInt32 of a number past the int range throws
        /// OverflowException, each leaving the property unchanged.
        /// </summary>
        public override bool TrySetValue(string f, object k) {
            // Starts as true and only the final else clears it. Every matched branch therefore
            // reports success once its assignment completes without throwing.
            bool result = true;
            if(StringUtil3.Compare(f, "apiversion") == 0) {
                // Convert.ToString of a null object gives an empty string. A null k therefore
                // stores "" for this and every other string setting, not null.
                this.Title = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "authscheme") == 0) {
                this.Description = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "browsableschemas") == 0) {
                this.Owner = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "defaultfilter") == 0) {
                this.Host = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "ignorepermissionsexception") == 0) {
                // Convert.ToBoolean accepts a real bool, a number (zero is false, anything else
                // true) or the text "True"/"False" in any letter case. The text "1" or "yes"
                // throws FormatException, and a null k stores false.
                this.IsEnabled = Convert.ToBoolean(k);
            } else if(StringUtil3.Compare(f, "includeemptyrows") == 0) {
                this.IsVisible = Convert.ToBoolean(k);
            } else if(StringUtil3.Compare(f, "maxrows") == 0) {
                // Convert.ToInt32 rounds a fractional number to the nearest even integer on a tie,
                // so 2.5 stores 2 and 3.5 stores 4. A null k stores 0, and text such as "-1"
                // parses to -1.
                this.Weight = Convert.ToInt32(k);
            } else if(StringUtil3.Compare(f, "oauthjwtcert") == 0) {
                this.Comment = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "oauthjwtcertpassword") == 0) {
                this.Tag = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "oauthjwtcertsubject") == 0) {
                this.Alias = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "oauthjwtcerttype") == 0) {
                this.Locale = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "oauthjwtissuer") == 0) {
                this.Format = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "oauthjwtsubject") == 0) {
                this.Encoding = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "pagesize") == 0) {
                // TrySetValue("pagesize", "500") stores 500 in Limit. The same conversion rules as
                // Max Rows apply, including FormatException for non-numeric text.
                this.Limit = Convert.ToInt32(k);
            } else if(StringUtil3.Compare(f, "profile") == 0) {
                this.Filter = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "propertyid") == 0) {
                this.Pattern = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "pseudocolumns") == 0) {
                this.Context = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "reporttype") == 0) {
                this.Tenant = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "samplinglevel") == 0) {
                this.Destination = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "schema") == 0) {
                this.Channel = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "sslservercert") == 0) {
                this.Handle = Convert.ToString(k);
            } else if(StringUtil3.Compare(f, "supportenhancedsql") == 0) {
                this.IsConnected = Convert.ToBoolean(k);
            } else if(StringUtil3.Compare(f, "timeout") == 0) {
                // TrySetValue("timeout", 90L) stores 90 in Counter. A long beyond the int range
                // throws OverflowException and leaves the old value.
                this.Counter = Convert.ToInt32(k);
            } else if(StringUtil3.Compare(f, "useresourcequotas") == 0) {
                this.IsDirty = Convert.ToBoolean(k);
            } else if(StringUtil3.Compare(f, "verbosity") == 0) {
                // Verbosity is converted to a string like the text settings, so
                // TrySetValue("verbosity", 2) stores "2".
                this.Stamp = Convert.ToString(k);
            } else {
                // Reached only when none of the 25 lowercase literals matched, and no property has
                // been changed by that point.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Returns no setting value. It maps a name to its spaced display form, accepting either
        /// the unspaced or the spaced spelling. For example, "PropertyId" and "Property Id" both
        /// return "Property Id". Any other name returns an empty string, which callers must treat
        /// as "not found", because no display name is empty.
        /// </summary>
        public override string GetValue(string f) {
            // Same name pairs as Remove, so a name Remove accepts always has a display form here,
            // and a name Remove rejects always gets "".
            bool flag = StringUtil3.Compare(f, "ApiVersion") == 0 || StringUtil3.Compare(f, "Api Version") == 0;
            string result;
            if(flag) {
                result = "Api Version";
            } else {
                bool flag2 = StringUtil3.Compare(f, "AuthScheme") == 0 || StringUtil3.Compare(f, "Auth Scheme") == 0;
                if(flag2) {
                    result = "Auth Scheme";
                } else {
                    bool flag3 = StringUtil3.Compare(f, "BrowsableSchemas") == 0 || StringUtil3.Compare(f, "Browsable Schemas") == 0;
                    if(flag3) {
                        result = "Browsable Schemas";
                    } else {
                        bool flag4 = StringUtil3.Compare(f, "DefaultFilter") == 0 || StringUtil3.Compare(f, "Default Filter") == 0;
                        if(flag4) {
                            result = "Default Filter";
                        } else {
                            bool flag5 = StringUtil3.Compare(f, "IgnorePermissionsException") == 0 || StringUtil3.Compare(f, "Ignore Permissions Exception") == 0;
                            if(flag5) {
                                result = "Ignore Permissions Exception";
                            } else {
                                bool flag6 = StringUtil3.Compare(f, "IncludeEmptyRows") == 0 || StringUtil3.Compare(f, "Include Empty Rows") == 0;
                                if(flag6) {
                                    result = "Include Empty Rows";
                                } else {
                                    bool flag7 = StringUtil3.Compare(f, "MaxRows") == 0 || StringUtil3.Compare(f, "Max Rows") == 0;
                                    if(flag7) {
                                        result = "Max Rows";
                                    } else {
                                        bool flag8 = StringUtil3.Compare(f, "OAuthJWTCert") == 0 || StringUtil3.Compare(f, "OAuth JWT Cert") == 0;
                                        if(flag8) {
                                            result = "OAuth JWT Cert";
                                        } else {
                                            bool flag9 = StringUtil3.Compare(f, "OAuthJWTCertPassword") == 0 || StringUtil3.Compare(f, "OAuth JWT Cert Password") == 0;
                                            if(flag9) {
                                                result = "OAuth JWT Cert Password";
                                            } else {
                                                bool flag10 = StringUtil3.Compare(f, "OAuthJWTCertSubject") == 0 || StringUtil3.Compare(f, "OAuth JWT Cert Subject") == 0;
                                                if(flag10) {
                                                    result = "OAuth JWT Cert Subject";
                                                } else {
                                                    bool flag11 = StringUtil3.Compare(f, "OAuthJWTCertType") == 0 || StringUtil3.Compare(f, "OAuth JWT Cert Type") == 0;
                                                    if(flag11) {
                                                        result = "OAuth JWT Cert Type";
                                                    } else {
                                                        bool flag12 = StringUtil3.Compare(f, "OAuthJWTIssuer") == 0 || StringUtil3.Compare(f, "OAuth JWT Issuer") == 0;
                                                        if(flag12) {
                                                            result = "OAuth JWT Issuer";
                                                        } else {
                                                            bool flag13 = StringUtil3.Compare(f, "OAuthJWTSubject") == 0 || StringUtil3.Compare(f, "OAuth JWT Subject") == 0;
                                                            if(flag13) {
                                                                result = "OAuth JWT Subject";
                                                            } else {
                                                                // Pagesize has one spelling, so both comparisons
                                                                // test the same literal and the result is still
                                                                // "Pagesize".
                                                                bool flag14 = StringUtil3.Compare(f, "Pagesize") == 0 || StringUtil3.Compare(f, "Pagesize") == 0;
                                                                if(flag14) {
                                                                    result = "Pagesize";
                                                                } else {
                                                                    bool flag15 = StringUtil3.Compare(f, "Profile") == 0 || StringUtil3.Compare(f, "Profile") == 0;
                                                                    if(flag15) {
                                                                        result = "Profile";
                                                                    } else {
                                                                        bool flag16 = StringUtil3.Compare(f, "PropertyId") == 0 || StringUtil3.Compare(f, "Property Id") == 0;
                                                                        if(flag16) {
                                                                            result = "Property Id";
                                                                        } else {
                                                                            bool flag17 = StringUtil3.Compare(f, "PseudoColumns") == 0 || StringUtil3.Compare(f, "Pseudo Columns") == 0;
                                                                            if(flag17) {
                                                                                result = "Pseudo Columns";
                                                                            } else {
                                                                                bool flag18 = StringUtil3.Compare(f, "ReportType") == 0 || StringUtil3.Compare(f, "Report Type") == 0;
                                                                                if(flag18) {
                                                                                    result = "Report Type";
                                                                                } else {
                                                                                    bool flag19 = StringUtil3.Compare(f, "SamplingLevel") == 0 || StringUtil3.Compare(f, "Sampling Level") == 0;
                                                                                    if(flag19) {
                                                                                        result = "Sampling Level";
                                                                                    } else {
                                                                                        bool flag20 = StringUtil3.Compare(f, "Schema") == 0 || StringUtil3.Compare(f, "Schema") == 0;
                                                                                        if(flag20) {
                                                                                            result = "Schema";
                                                                                        } else {
                                                                                            bool flag21 = StringUtil3.Compare(f, "SSLServerCert") == 0 || StringUtil3.Compare(f, "SSL Server Cert") == 0;
                                                                                            if(flag21) {
                                                                                                result = "SSL Server Cert";
                                                                                            } else {
                                                                                                bool flag22 = StringUtil3.Compare(f, "SupportEnhancedSQL") == 0 || StringUtil3.Compare(f, "Support Enhanced SQL") == 0;
                                                                                                if(flag22) {
                                                                                                    result = "Support Enhanced SQL";
                                                                                                } else {
                                                                                                    bool flag23 = StringUtil3.Compare(f, "Timeout") == 0 || StringUtil3.Compare(f, "Timeout") == 0;
                                                                                                    if(flag23) {
                                                                                                        result = "Timeout";
                                                                                                    } else {
                                                                                                        bool flag24 = StringUtil3.Compare(f, "UseResourceQuotas") == 0 || StringUtil3.Compare(f, "Use Resource Quotas") == 0;
                                                                                                        if(flag24) {
                                                                                                            result = "Use Resource Quotas";
                                                                                                        } else {
                                                                                                            bool flag25 = StringUtil3.Compare(f, "Verbosity") == 0 || StringUtil3.Compare(f, "Verbosity") == 0;
                                                                                                            // The final test picks between the last display name
                                                                                                            // and the empty-string result for unknown names.
                                                                                                            result = (flag25 ? "Verbosity" : "");
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies each setting into f only when f has no entry for it yet, so entries already in f
        /// always win over the values held here. Each key is the mixed-case unspaced name passed
        /// through StringUtil.av for the lookup and through StringUtil.aw for the add via f.Y.
        /// Values are turned into text at call time, so later changes to the properties do not
        /// reach f unless Attach is called again.
        /// </summary>
        public override void Attach(ColumnIndex f) {
            // Each of the 25 settings repeats this test-then-add pattern independently. One key
            // already present in f skips only that setting, not the rest.
            bool flag = !f.ContainsKey(StringUtil.av("ApiVersion"));
            if(flag) {
                // ToString is called on the property, so it must not be null. Run, Contains and
                // TrySetValue never store null in a string setting, because Convert.ToString turns
                // a null object into "".
                f.Y(StringUtil.aw("ApiVersion"), this.Title.ToString());
            }
            bool flag2 = !f.ContainsKey(StringUtil.av("AuthScheme"));
            if(flag2) {
                f.Y(StringUtil.aw("AuthScheme"), this.Description.ToString());
            }
            bool flag3 = !f.ContainsKey(StringUtil.av("BrowsableSchemas"));
            if(flag3) {
                f.Y(StringUtil.aw("BrowsableSchemas"), this.Owner.ToString());
            }
            bool flag4 = !f.ContainsKey(StringUtil.av("DefaultFilter"));
            if(flag4) {
                f.Y(StringUtil.aw("DefaultFilter"), this.Host.ToString());
            }
            bool flag5 = !f.ContainsKey(StringUtil.av("IgnorePermissionsException"));
            if(flag5) {
                // A bool becomes "True" or "False" with a capital first letter. Right after Run
                // this adds "False" for IgnorePermissionsException and "True" for
                // IncludeEmptyRows.
                f.Y(StringUtil.aw("IgnorePermissionsException"), this.IsEnabled.ToString());
            }
            bool flag6 = !f.ContainsKey(StringUtil.av("IncludeEmptyRows"));
            if(flag6) {
                f.Y(StringUtil.aw("IncludeEmptyRows"), this.IsVisible.ToString());
            }
            bool flag7 = !f.ContainsKey(StringUtil.av("MaxRows"));
            if(flag7) {
                // With the Run default this adds the text "-1". After TrySetValue("maxrows",
                // "250") it would add "250".
                f.Y(StringUtil.aw("MaxRows"), this.Weight.ToString());
            }
            bool flag8 = !f.ContainsKey(StringUtil.av("OAuthJWTCert"));
            if(flag8) {
                f.Y(StringUtil.aw("OAuthJWTCert"), this.Comment.ToString());
            }
            bool flag9 = !f.ContainsKey(StringUtil.av("OAuthJWTCertPassword"));
            if(flag9) {
                f.Y(StringUtil.aw("OAuthJWTCertPassword"), this.Tag.ToString());
            }
            bool flag10 = !f.ContainsKey(StringUtil.av("OAuthJWTCertSubject"));
            if(flag10) {
                f.Y(StringUtil.aw("OAuthJWTCertSubject"), this.Alias.ToString());
            }
            bool flag11 = !f.ContainsKey(StringUtil.av("OAuthJWTCertType"));
            if(flag11) {
                f.Y(StringUtil.aw("OAuthJWTCertType"), this.Locale.ToString());
            }
            bool flag12 = !f.ContainsKey(StringUtil.av("OAuthJWTIssuer"));
            if(flag12) {
                f.Y(StringUtil.aw("OAuthJWTIssuer"), this.Format.ToString());
            }
            bool flag13 = !f.ContainsKey(StringUtil.av("OAuthJWTSubject"));
            if(flag13) {
                f.Y(StringUtil.aw("OAuthJWTSubject"), this.Encoding.ToString());
            }
            bool flag14 = !f.ContainsKey(StringUtil.av("Pagesize"));
            if(flag14) {
                // Pagesize is written from the integer Limit, so the Run default appears in f as
                // "10000".
                f.Y(StringUtil.aw("Pagesize"), this.Limit.ToString());
            }
            bool flag15 = !f.ContainsKey(StringUtil.av("Profile"));
            if(flag15) {
                f.Y(StringUtil.aw("Profile"), this.Filter.ToString());
            }
            bool flag16 = !f.ContainsKey(StringUtil.av("PropertyId"));
            if(flag16) {
                f.Y(StringUtil.aw("PropertyId"), this.Pattern.ToString());
            }
            bool flag17 = !f.ContainsKey(StringUtil.av("PseudoColumns"));
            if(flag17) {
                f.Y(StringUtil.aw("PseudoColumns"), this.Context.ToString());
            }
            bool flag18 = !f.ContainsKey(StringUtil.av("ReportType"));
            if(flag18) {
                // ReportType takes its text from Tenant, "RealtimeReports" after Run, and
                // SamplingLevel below takes "DEFAULT" from Destination.
                f.Y(StringUtil.aw("ReportType"), this.Tenant.ToString());
            }
            bool flag19 = !f.ContainsKey(StringUtil.av("SamplingLevel"));
            if(flag19) {
                f.Y(StringUtil.aw("SamplingLevel"), this.Destination.ToString());
            }
            bool flag20 = !f.ContainsKey(StringUtil.av("Schema"));
            if(flag20) {
                f.Y(StringUtil.aw("Schema"), this.Channel.ToString());
            }
            bool flag21 = !f.ContainsKey(StringUtil.av("SSLServerCert"));
            if(flag21) {
                f.Y(StringUtil.aw("SSLServerCert"), this.Handle.ToString());
            }
            bool flag22 = !f.ContainsKey(StringUtil.av("SupportEnhancedSQL"));
            if(flag22) {
                f.Y(StringUtil.aw("SupportEnhancedSQL"), this.IsConnected.ToString());
            }
            bool flag23 = !f.ContainsKey(StringUtil.av("Timeout"));
            if(flag23) {
                // Timeout is written from Counter, so the Run default appears as "60".
                f.Y(StringUtil.aw("Timeout"), this.Counter.ToString());
            }
            bool flag24 = !f.ContainsKey(StringUtil.av("UseResourceQuotas"));
            if(flag24) {
                f.Y(StringUtil.aw("UseResourceQuotas"), this.IsDirty.ToString());
            }
            // The last of the 25 checks. After it, every setting name has an entry in f, either
            // one that was already there or the one added here.
            bool flag25 = !f.ContainsKey(StringUtil.av("Verbosity"));
            if(flag25) {
                // Stamp is already a string, so "1" after Run is added unchanged.
                f.Y(StringUtil.aw("Verbosity"), this.Stamp.ToString());
            }
        }
    }
}
