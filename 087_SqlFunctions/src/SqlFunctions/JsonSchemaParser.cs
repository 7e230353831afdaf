/*
 * Consumes the start, value and end events of a streaming JSON reader and builds a
 * SchemaDefinition tree for each schema it meets. A schema begins at a "$jsonSchema" member or at
 * a member directly under rootPath. current holds the subschema being filled. frames keeps, for
 * each open container such as properties, items or allOf, the definition that will receive
 * finished children, keyed by the enclosing container's name. StoreValue routes scalar members
 * into fields, Keywords or ExtraProperties, array values wait in arrayValues until their owning
 * member ends, and finished schemas are appended to definitions.
 */
using System;

namespace SqlFunctions {
	class JsonSchemaParser : JsonStream {
		/// <summary>
		/// The subschema being filled; null while no member of the enclosing container is open.
		/// </summary>
		private SchemaDefinition current;
		/// <summary>
		/// Values read inside an array. The list is created on first use and is handed over, then
		/// reset to null, when a type, required or dependentRequired entry ends.
		/// </summary>
		private TypedList<String> arrayValues;
		/// <summary>
		/// Path snapshot taken at each start or end event; it ends with that element's own name.
		/// </summary>
		private String path;
		private bool inSchema;
		private TypedList<SchemaDefinition> definitions = new TypedList<SchemaDefinition>();
		private TypedList<String> reservedNames = new TypedList<String>();
		private TypedList<String> keywordNames = new TypedList<String>();
		private ItemStack<SchemaFrame> frames = new ItemStack<SchemaFrame>();
		/// <summary>
		/// Collects dependentRequired entries until that member ends. The table is then given to a
		/// frame and replaced by a new one.
		/// </summary>
		private TypedHashtable<String, TypedList<String>> dependentRequired = new TypedHashtable<String, TypedList<String>>();
		private String rootPath = "";
		/// <summary>
		/// Name of the innermost open container, with containerKeyword holding its code. It is
		/// "root" at the top level, which GetKeyword maps to -1.
		/// </summary>
		private String containerKey = "";
		/// <summary>
		/// Name seen at the previous end event inside a schema. A value of "}" means the member now
		/// closing held an object.
		/// </summary>
		private String lastEndElement = "";
		private int keyword = -1;
		private int containerKeyword = -1;
		public JsonSchemaParser()
			: base(new AppConstants().r())
		{
		}
		/// <summary>
		/// Sets rootPath to /json/$jsonSchema when it is empty, then fills the name lists. This
		/// must run before any events arrive, because the keyword and reserved-name checks read
		/// those lists.
		/// </summary>
		public override void Initialize(ItemList<String> items)
		{
			base.Initialize(items);
			if (this.rootPath == "")
			{
				this.rootPath = "/json/$jsonSchema";
			}
			InitializeNames();
		}

		public override void ProcessStartElement(String name)
		{
			// The base call comes first so CurrentPath already includes name when path is taken.
			base.ProcessStartElement(name);
			this.path = base.CurrentPath.ToString();
			keyword = GetKeyword(name);
			if (!inSchema)
			{
				HandleStartOutsideSchema(name);
			}
			else
			{
				HandleStartInSchema(name);
			}
		}

		public override void ProcessValue(String value)
		{
			// A value is buffered as an array element when Parser.L at index Parser.v() - 1 equals
			// "[". StoreValue or the dependentRequired handler consumes the buffer later.
			base.ProcessValue(value);
			if (inSchema)
			{
				if (Parser.L(Parser.v() - 1).Equals("["))
				{
					if (arrayValues == null)
					{
						arrayValues = new TypedList<String>();
					}
					arrayValues.Add(CurrentValue);
				}
			}
		}

		public override void ProcessEndElement(String name)
		{
			// path is taken before the base end call, so it still ends with name, which the
			// EndsWith checks in HandleEndInSchema rely on. lastEndElement is updated only after
			// handling, so the handler sees the previous end name.
			this.path = base.CurrentPath.ToString();
			keyword = GetKeyword(name);
			if (inSchema)
			{
				HandleEndInSchema(name);
				base.ProcessEndElement(name);
				this.lastEndElement = name;
			}
			else
			{
				base.ProcessEndElement(name);
			}
		}

		/// <summary>
		/// Empty override: this parser emits nothing through this hook.
		/// </summary>
		protected internal override void EmitPendingItems()
		{
		}

		/// <summary>
		/// Entering properties or a container keyword saves the enclosing definition in a frame
		/// keyed by the old containerKey, unless frames.G() already carries that key. The new
		/// keyword then becomes the container. Example: with containerKey "root", starting
		/// "properties" passes ("root", current) to frames.f and sets containerKey to "properties".
		/// A following "name" at .../properties/name then gets a fresh current named "name".
		/// </summary>
		private void HandleStartInSchema(String name)
		{
			if (keyword == KeywordProperties || IsContainerKeyword(keyword))
			{
				if (this.frames.i() == 0 || !this.frames.G().GetKey().Equals(containerKey))
				{
					this.frames.f(new SchemaFrame(containerKey, current != null ? current : new SchemaDefinition()));
					current = null;
				}
				containerKey = name;
				containerKeyword = GetKeyword(containerKey);
			}
			else
			{
				if (this.path.EndsWith(containerKey + "/" + name))
				{
					if (current == null)
					{
						current = new SchemaDefinition();
						current.Path = this.path;
						// Reserved names such as "type" or "items" leave Name empty.
						if (!reservedNames.Contains(name))
						{
							current.Name = name;
							return;
						}
					}
				} else if (keyword == KeywordDependentRequired)
				{
					// dependentRequired switches the container without adding a frame. When it
					// ends, frames.G() is therefore still the enclosing container's frame.
					containerKey = name;
					containerKeyword = GetKeyword(containerKey);
				}
				
			}
		}

		/// <summary>
		/// Closing the container itself attaches pending work through PopFrame and restores
		/// containerKey from frames.G(). Closing a direct member attaches current, resolving $ref
		/// first. Any other end event is a scalar for StoreValue. A member whose name is a keyword
		/// counts as a direct member only when the previous end was "}", that is, when it held an
		/// object.
		/// </summary>
		private void HandleEndInSchema(String name)
		{
			if (containerKeyword == KeywordProperties || IsContainerKeyword(containerKeyword))
			{
				if (keyword == containerKeyword)
				{
					PopFrame();
					containerKey = this.frames.G().GetKey();
					containerKeyword = GetKeyword(containerKey);
				}
				else
				{
					if (this.path.EndsWith(containerKey + "/" + name) && !IsContainerKeyword(keyword))
					{
						if (!IsKeyword(name) || (IsKeyword(name) && IsObjectEnd(this.lastEndElement)))
						{
							if (keyword == KeywordRef)
							{
								// Example: "#/$defs/addr" with base /json/$jsonSchema becomes
								// /json/$jsonSchema/$defs/addr. The base is current.Path when
								// frames.i() is zero, otherwise the path of Q(0)'s definition.
								// current must be set here.
								current.Ref = CurrentValue.Replace("#", this.frames.i() == 0 ? current.Path : this.frames.Q(0).Definition.Path);
							}
							PopFrame();
							current = null;
						}
						else
						{
							StoreValue(name);
						}
					}
					else
					{
						StoreValue(name);
					}
				}
			}
			else
			{
				if (containerKeyword == KeywordDependentRequired)
				{
					if (keyword == containerKeyword)
					{
						// Hands the collected table to frames.G(), starts a new table for the next
						// block, and restores containerKey from that frame.
						this.frames.G().SetDependentRequired(dependentRequired);
						dependentRequired = new TypedHashtable<String, TypedList<String>>();
						containerKey = this.frames.G().GetKey();
						containerKeyword = GetKeyword(containerKey);
					}
					else
					{
						if (this.path.EndsWith(containerKey + "/" + name))
						{
							// An entry such as "a": ["b","c"] stores the buffered ["b","c"] under
							// a, then clears the buffer.
							dependentRequired.Put(name, arrayValues);
							arrayValues = null;
						}
					}
				}
				else
				{
					// Records the definition of frames.G() and calls frames.m(). If either throws,
					// current is recorded instead. In both cases inSchema is cleared, so later
					// events take the outside-schema path.
					if (keyword == KeywordJsonSchema)
					{
						try
						{
							definitions.Add(this.frames.G().GetDefinition());
							this.frames.m();
							inSchema = false;
						}
						catch (Exception)
						{
							definitions.Add(current);
							inSchema = false;
						}
					}
					else if (keyword == KeywordRef)
					{
						current.Ref = CurrentValue.Replace("#", this.frames.i() == 0 ? current.Path : this.frames.Q(0).Definition.Path);
					}
					else
					{
						StoreValue(name);
					}
				}
			}
		}

		/// <summary>
		/// Attaches a finished subschema to the slot named by containerKeyword: properties, items,
		/// $defs (keyed by path), dependentSchemas, allOf, anyOf, oneOf, children or contains. When
		/// frames.G() carries containerKey, that frame's definition is taken, frames.m() is called,
		/// and the definition goes to the frame G() then returns. Otherwise current, if set, goes
		/// to frames.G() and is cleared. Any other containerKeyword attaches nothing.
		/// </summary>
		private void PopFrame()
		{
			if (this.frames.G().GetKey().Equals(containerKey))
			{
				SchemaDefinition definition = this.frames.G().GetDefinition();
				this.frames.m();
				if (containerKeyword == KeywordProperties)
				{
					this.frames.G().AddProperty(definition);
				}
				else
				{
					if (containerKeyword == KeywordItems)
					{
						this.frames.G().AddItem(definition);
					}
					else
					{
						if (containerKeyword == KeywordDefs)
						{
							this.frames.G().AddDefinition(this.path, definition);
						}
						else
						{
							if (containerKeyword == KeywordDependentSchemas)
							{
								this.frames.G().AddDependentSchema(definition);
							}
							else
							{
								if (containerKeyword == KeywordAllOf)
								{
									this.frames.G().AddAllOf(definition);
								}
								else
								{
									if (containerKeyword == KeywordAnyOf)
									{
										this.frames.G().AddAnyOf(definition);
									}
									else
									{
										if (containerKeyword == KeywordOneOf)
										{
											this.frames.G().AddOneOf(definition);
										}
										else
										{
											if (containerKeyword == KeywordChildren)
											{
												this.frames.G().AddChild(definition);
											}
											else
											{
												if (containerKeyword == KeywordContains)
												{
													this.frames.G().AddContains(definition);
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
			else
			{
				if (current != null)
				{
					if (containerKeyword == KeywordProperties)
					{
						this.frames.G().AddProperty(current);
					}
					else
					{
						if (containerKeyword == KeywordItems)
						{
							this.frames.G().AddItem(current);
						}
						else
						{
							if (containerKeyword == KeywordDefs)
							{
								this.frames.G().AddDefinition(this.path, current);
							}
							else
							{
								if (containerKeyword == KeywordDependentSchemas)
								{
									this.frames.G().AddDependentSchema(current);
								}
								else
								{
									if (containerKeyword == KeywordAllOf)
									{
										this.frames.G().AddAllOf(current);
									}
									else
									{
										if (containerKeyword == KeywordAnyOf)
										{
											this.frames.G().AddAnyOf(current);
										}
										else
										{
											if (containerKeyword == KeywordOneOf)
											{
												this.frames.G().AddOneOf(current);
											}
											else
											{
												if (containerKeyword == KeywordChildren)
												{
													this.frames.G().AddChild(current);
												}
												else
												{
													if (containerKeyword == KeywordContains)
													{
														this.frames.G().AddContains(current);
													}
												}
											}
										}
									}
								}
							}
						}
					}
					current = null;
				}
			}
		}

		/// <summary>
		/// Writes a scalar into current, or into the definition of frames.G() when current is null
		/// and frames.i() is not zero; otherwise the value is dropped. type and required take the
		/// buffered array, or null when none was buffered. title, description, $id/id and $schema
		/// fill their own fields. Other keywordNames go to Keywords, and remaining names go to
		/// ExtraProperties.
		/// </summary>
		private void StoreValue(String name)
		{
			if (current != null)
			{
				if (keyword == KeywordType)
				{
					// When StringUtil2.ge holds for CurrentValue, as after an array, the buffered
					// values replace Types. Otherwise the single value is appended.
					if (StringUtil2.ge(CurrentValue))
					{
						current.Types = arrayValues != null && arrayValues.GetCount() > 0 ? arrayValues : null;
						arrayValues = null;
					}
					else
					{
						current.Types.Add(CurrentValue);
					}
				}
				else
				{
					if (keyword == KeywordTitle)
					{
						current.Title = CurrentValue;
					}
					else
					{
						if (keyword == KeywordDescription)
						{
							current.Description = CurrentValue;
						}
						else
						{
							if (keyword == KeywordId)
							{
								current.Id = CurrentValue;
							}
							else
							{
								if (keyword == KeywordSchema)
								{
									current.Schema = CurrentValue;
								}
								else
								{
									if (keyword == KeywordRequired)
									{
										current.Required = arrayValues != null && arrayValues.GetCount() > 0 ? arrayValues : null;
										arrayValues = null;
									}
									else
									{
										if (IsKeyword(name))
										{
											current.Keywords.Put(name, CurrentValue);
										}
										else
										{
											// Skips "}", "]", empty names, and members whose
											// previous end was "}", so object-valued members are
											// not flattened into ExtraProperties.
											if (!IsObjectEnd(name) && !name.Equals("]") && !name.Equals("") && !IsObjectEnd(this.lastEndElement))
											{
												current.ExtraProperties.Put(name, CurrentValue);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else if (this.frames.i() != 0)
			{
				if (keyword == KeywordType)
				{
					if (StringUtil2.ge(CurrentValue))
					{
						this.frames.G().Definition.Types = arrayValues != null && arrayValues.GetCount() > 0 ? arrayValues : null;
						arrayValues = null;
					}
					else
					{
						this.frames.G().Definition.Types.Add(CurrentValue);
					}
				}
				else
				{
					if (keyword == KeywordTitle)
					{
						this.frames.G().Definition.Title = CurrentValue;
					}
					else
					{
						if (keyword == KeywordDescription)
						{
							this.frames.G().Definition.Description = CurrentValue;
						}
						else
						{
							if (keyword == KeywordId)
							{
								this.frames.G().Definition.Id = CurrentValue;
							}
							else
							{
								if (keyword == KeywordSchema)
								{
									this.frames.G().Definition.Schema = CurrentValue;
								}
								else
								{
									if (keyword == KeywordRequired)
									{
										this.frames.G().Definition.Required = arrayValues != null && arrayValues.GetCount() > 0 ? arrayValues : null;
										arrayValues = null;
									}
									else
									{
										if (IsKeyword(name))
										{
											this.frames.G().PutKeyword(name, CurrentValue);
										}
										else
										{
											if (!IsObjectEnd(name) && !name.Equals("]") && !name.Equals("") && !IsObjectEnd(this.lastEndElement))
											{
												this.frames.G().PutExtraProperty(name, CurrentValue);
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

		/// <summary>
		/// Starts a schema at a "$jsonSchema" member, or at a member other than $ref whose path is
		/// exactly rootPath + "/" + name. Any definition still held in current is recorded first.
		/// Example: with the default rootPath, "order" at /json/$jsonSchema/order starts a schema
		/// named "order".
		/// </summary>
		private void HandleStartOutsideSchema(String name)
		{
			if (keyword == KeywordJsonSchema)
			{
				if (current != null)
				{
					definitions.Add(current);
				}
				current = new SchemaDefinition();
				current.Path = this.path;
				inSchema = true;
				// "root" marks the top level. The first container start saves a frame under this
				// key.
				containerKey = "root";
				containerKeyword = 0;
			}
			else
			{
				if ((this.rootPath + "/" + name).Equals(this.path) && keyword != KeywordRef)
				{
					if (current != null)
					{
						definitions.Add(current);
					}
					current = new SchemaDefinition();
					current.Path = this.path;
					inSchema = true;
					if (!reservedNames.Contains(name))
					{
						current.Name = name;
					}
					containerKey = "root";
					containerKeyword = 0;
				}
			}
		}
		/// <summary>
		/// Maps names to the Keyword codes below and folds aliases together: $id/id, type/bsonType,
		/// $defs/definitions, items/prefixItems and $ref/$recursiveRef. Any other name, including
		/// "root", gives -1.
		/// </summary>
		private int GetKeyword(String name)
		{
			if (name.Equals("$jsonSchema"))
			{
				return 0;
			}
			if (name.Equals("properties"))
			{
				return 1;
			}
			if (name.Equals("id") || name.Equals("$id"))
			{
				return 2;
			}
			if (name.Equals("type") || name.Equals("bsonType"))
			{
				return 3;
			}
			if (name.Equals("children"))
			{
				return 4;
			}
			if (name.Equals("$defs") || name.Equals("definitions"))
			{
				return 5;
			}
			if (name.Equals("contains"))
			{
				return 6;
			}
			if (name.Equals("items") || name.Equals("prefixItems"))
			{
				return 7;
			}
			if (name.Equals("dependentSchemas"))
			{
				return 8;
			}
			if (name.Equals("dependentRequired"))
			{
				return 9;
			}
			if (name.Equals("$ref") || name.Equals("$recursiveRef"))
			{
				return 10;
			}
			if (name.Equals("allOf"))
			{
				return 11;
			}
			if (name.Equals("anyOf"))
			{
				return 12;
			}
			if (name.Equals("oneOf"))
			{
				return 13;
			}
			if (name.Equals("title"))
			{
				return 14;
			}
			if (name.Equals("description"))
			{
				return 15;
			}
			if (name.Equals("required"))
			{
				return 16;
			}
			if (name.Equals("$schema"))
			{
				return 17;
			}
			return -1;
		}
		/// <summary>
		/// Keywords whose members are subschemas attached by PopFrame; callers test properties
		/// separately.
		/// </summary>
		private bool IsContainerKeyword(int value)
		{
			return value == KeywordDependentSchemas || value == KeywordDefs || value == KeywordItems || value == KeywordAllOf || value == KeywordAnyOf || value == KeywordOneOf || value == KeywordChildren || value == KeywordContains;
		}

		private bool IsObjectEnd(String name)
		{
			return name.Equals("}");
		}

		private bool IsKeyword(String name)
		{
			return this.keywordNames.Contains(name);
		}
		/// <summary>
		/// reservedNames keeps a member name from becoming a definition's Name. keywordNames
		/// decides what StoreValue puts in Keywords. title, description, type, id, $id and required
		/// are listed there, but StoreValue sends them to their own fields first.
		/// </summary>
		private void InitializeNames()
		{
			reservedNames.Add("unevaluatedItems");
			reservedNames.Add("$schema");
			reservedNames.Add("$id");
			reservedNames.Add("id");
			reservedNames.Add("$recursiveAnchor");
			reservedNames.Add("$jsonSchema");
			reservedNames.Add("title");
			reservedNames.Add("required");
			reservedNames.Add("description");
			reservedNames.Add("properties");
			reservedNames.Add("dependentRequired");
			reservedNames.Add("type");
			reservedNames.Add("bsonType");
			reservedNames.Add("unevaluatedProperties");
			reservedNames.Add("exclusiveMinimum");
			reservedNames.Add("exclusiveMaximum");
			reservedNames.Add("minimum");
			reservedNames.Add("maximum");
			reservedNames.Add("minLength");
			reservedNames.Add("maxLength");
			reservedNames.Add("$defs");
			reservedNames.Add("definitions");
			reservedNames.Add("additionalProperties");
			reservedNames.Add("$comment");
			reservedNames.Add("readOnly");
			reservedNames.Add("writeOnly");
			reservedNames.Add("$anchor");
			reservedNames.Add("maxContains");
			reservedNames.Add("minContains");
			reservedNames.Add("maxProperties");
			reservedNames.Add("minProperties");
			reservedNames.Add("contentEncoding");
			reservedNames.Add("contentMediaType");
			reservedNames.Add("deprecated");
			reservedNames.Add("items");
			this.keywordNames.Add("maximum");
			this.keywordNames.Add("minimum");
			this.keywordNames.Add("exclusiveMaximum");
			this.keywordNames.Add("exclusiveMinimum");
			this.keywordNames.Add("multipleOf");
			this.keywordNames.Add("maxLength");
			this.keywordNames.Add("minLength");
			this.keywordNames.Add("pattern");
			this.keywordNames.Add("format");
			this.keywordNames.Add("maxItems");
			this.keywordNames.Add("minItems");
			this.keywordNames.Add("uniqueItems");
			this.keywordNames.Add("maxProperties");
			this.keywordNames.Add("minProperties");
			this.keywordNames.Add("title");
			this.keywordNames.Add("description");
			this.keywordNames.Add("$comment");
			this.keywordNames.Add("readOnly");
			this.keywordNames.Add("writeOnly");
			this.keywordNames.Add("type");
			this.keywordNames.Add("id");
			this.keywordNames.Add("$id");
			this.keywordNames.Add("required");
			this.keywordNames.Add("unevaluatedItems");
		}
		/// <summary>
		/// Codes returned by GetKeyword; each constant must match the number returned there.
		/// </summary>
		private static int KeywordJsonSchema = 0;
		private static int KeywordProperties = 1;
		private static int KeywordId = 2;
		private static int KeywordType = 3;
		private static int KeywordChildren = 4;
		private static int KeywordDefs = 5;
		private static int KeywordContains = 6;
		private static int KeywordItems = 7;
		private static int KeywordDependentSchemas = 8;
		private static int KeywordDependentRequired = 9;
		private static int KeywordRef = 10;
		private static int KeywordAllOf = 11;
		private static int KeywordAnyOf = 12;
		private static int KeywordOneOf = 13;
		private static int KeywordTitle = 14;
		private static int KeywordDescription = 15;
		private static int KeywordRequired = 16;
		private static int KeywordSchema = 17;
	}
}
