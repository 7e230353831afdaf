/*
 * Writes parameter and result-column rows for OData functions and actions treated as stored
 * procedures, only when UseDynamicStoredProcedures is on. BindActions groups each schema's
 * operations by name. HasMatchingBinding then runs every overload through MatchesAllParts,
 * ProcessParameterComplexTypes, AddProperties and AddData, which fill entityTypeLookup (keyed by
 * dotted parameter path) and sortedEntityTypes (row order). AddEntityTypeProperties writes those
 * entries as IN rows, and AddParameterForActionParameter, HandleNavigation and
 * WriteReturnParameters expand the first overload's return type into RESULT_COLUMN rows by
 * recursing through base and nested types. ProcedureFunctionWriter reuses the static helpers.
 */
using System;

namespace ODataProvider
{
	internal class ProcedureParameterWriter : ODataRequestBuilder, CommandBase
	{
		public string GetDescription()
		{
			return "";
		}

		void CommandBase.Execute(IStreamContext context) { WriteMetadata(context); }
		public void WriteMetadata(IStreamContext context)
		{
			Initialize(context);
			AddDynamicFunctions(context);
		}

		public void AddDynamicFunctions(IStreamContext context)
		{
			if (!Connection.GetBoolProperty("UseDynamicStoredProcedures", false))
			{
				return;
			}
			Payload.Lc("getfunctions", "true");
			ODataResultReader basicMetaDataHandler = new ODataResultReader();
			context.LO(basicMetaDataHandler, Payload);
			ContentItem service = basicMetaDataHandler.GetResultSet();
			BindActions(service, context, Connection);
			if (StringUtil.Nm(Connection.GetConnectionProperty("_DetectedODataVersion")))
			{
				Connection.SetConnectionProperty("_DetectedODataVersion", string.Concat(service.Score));
			}
		}

		private void BindActions(ContentItem service, IStreamContext context, ODataConnection2 connection)
		{
			foreach (SchemaInfo2 schema in service.Entries)
			{
				// Schemas without Operations produce no rows.
				if (schema.Operations == null)
				{
					continue;
				}
				KeyValueMap<string, ItemList2<ItemNameComparer>> bindingTypeLookup = GroupBindingsByName(schema);
				KeyEnumerator bindingTypeEnumerator = bindingTypeLookup.v();
				KeyValueMap<string, FieldDescriptor> entityTypeLookup = new KeyValueMap<string, FieldDescriptor>();
				ItemList<FieldDescriptor> sortedEntityTypes = new ItemList<FieldDescriptor>();
				while (bindingTypeEnumerator.OUI())
				{
					string bindingTypeName = (string) bindingTypeEnumerator.OUL();
					ItemList2<ItemNameComparer> functions = bindingTypeLookup.N(bindingTypeName);
					// Cleared for each group so that entries from one name's overloads never
					// appear among another name's parameters.
					entityTypeLookup.Clear();
					sortedEntityTypes.Clear();
					if (!HasMatchingBinding(schema, service.Entries, entityTypeLookup, sortedEntityTypes, functions))
					{
						continue;
					}
					// Only the first overload's name and return type drive the output. The IN
					// rows, however, come from the entries added while checking all overloads.
					ItemNameComparer actionCompositeInfo = functions.VI(0);
					AddEntityTypeProperties(context, schema, actionCompositeInfo.Name, actionCompositeInfo.DefaultValue, sortedEntityTypes, connection);
					// A return type that is not Edm.* is expanded, and that includes any
					// Collection(...). isCollectionResult is true only for a collection of a
					// non-Edm type. A plain Edm.* return becomes a single RESULT_COLUMN named
					// "Result".
					if (!actionCompositeInfo.DefaultValue.StartsWith("Edm."))
					{
						AddParameterForActionParameter(context, schema, service.Entries, actionCompositeInfo.Name, actionCompositeInfo.DefaultValue, (string) null, actionCompositeInfo.DefaultValue.StartsWith("Collection(") && !actionCompositeInfo.DefaultValue.StartsWith("Collection(Edm."), true, connection);
					}
					else
					{
						WriteProcedureParameter(context, actionCompositeInfo.Name, "Result", actionCompositeInfo.DefaultValue, "RESULT_COLUMN", (string) null, (string) null, "EvdeFen.Result", actionCompositeInfo.DefaultValue, false, false, false, connection.GetSchemaName(), connection.GetCatalogName());
					}
				}
			}
		}

		/// <summary>
		/// Collects operations that share a Name into one list, in the order they appear. Overloads
		/// therefore form one group, and each list's first item is the first declared overload.
		/// </summary>
		public static KeyValueMap<string, ItemList2<ItemNameComparer>> GroupBindingsByName(SchemaInfo2 schema)
		{
			KeyValueMap<string, ItemList2<ItemNameComparer>> types = new KeyValueMap<string, ItemList2<ItemNameComparer>>();
			foreach (ItemNameComparer info in schema.Operations)
			{
				ItemList2<ItemNameComparer> infos = null;
				if (types.ContainsKey(info.Name))
				{
					infos = types.N(info.Name);
				}
				else
				{
					infos = new ItemList2<ItemNameComparer>();
					types.N(info.Name, infos);
				}
				infos.Add(info);
			}
			return types;
		}

		public static bool HasMatchingBinding(SchemaInfo2 schema, ItemList<SchemaInfo2> schemas, KeyValueMap<string, FieldDescriptor> entityTypeLookup, ItemList<FieldDescriptor> sortedEntityTypes, ItemList2<ItemNameComparer> functions)
		{
			int bindingErrors = 0;
			bool isCollection = false;
			bool isBoundCollectionAction = false;
			for (int i = 0; i < functions.Ux(); ++i)
			{
				ItemNameComparer function = functions.VI(i);
				// The flags come from the first overload and apply to all of them: IsReadOnly
				// becomes isCollection, and IsKey becomes isBound in MatchesAllParts.
				if (i == 0)
				{
					isCollection = function.IsReadOnly;
					isBoundCollectionAction = function.IsKey;
				}
				// All overloads fill the same lookup and list, so parameters from several
				// overloads merge into one set of IN rows.
				if (MatchesAllParts(function, true, schema, schemas, entityTypeLookup, sortedEntityTypes, isBoundCollectionAction, isCollection))
				{
					++bindingErrors;
				}
			}
			// bindingErrors counts the overloads for which MatchesAllParts returned true, and one
			// such overload is enough.
			return bindingErrors >= 1;
		}

		/// <summary>
		/// Checks parameters in order and stops at the first one ProcessParameterComplexTypes
		/// rejects. A function without parameters returns the incoming matches value.
		/// </summary>
		public static bool MatchesAllParts(ItemNameComparer function, bool matches, SchemaInfo2 schema, ItemList<SchemaInfo2> schemas, KeyValueMap<string, FieldDescriptor> entityTypeLookup, ItemList<FieldDescriptor> sortedEntityTypes, bool isBound, bool isCollection)
		{
			string parameterType = null;
			for (int index = 0; matches && index < function.Items.y(); ++index)
			{
				bool isNavigationProperty = false;
				ItemRecord param = (ItemRecord) function.Items.C(index);
				parameterType = param.Text;
				// A Collection(...) parameter is reduced to its element type using bounds 11 (the
				// length of "Collection(") and Length - 1. A collection of a non-Edm type is
				// accepted only as the first parameter of a bound function, so
				// Collection(NS.Order) at index 1 fails the whole overload.
				if (parameterType.StartsWith("Collection("))
				{
					isNavigationProperty = true;
					parameterType = StringUtil2.d(parameterType, 11);
					parameterType = StringUtil2.d(parameterType, 0, parameterType.Length - 1);
					if (!parameterType.StartsWith("Edm.") && (!isBound || index > 0))
					{
						return false;
					}
				}
				matches = ProcessParameterComplexTypes(schema, schemas, entityTypeLookup, sortedEntityTypes, param, index, parameterType, isBound, isNavigationProperty, isCollection);
			}
			return matches;
		}

		/// <summary>
		/// Chooses how one parameter is recorded. For a non-Edm type, the bound first parameter is
		/// resolved as entity set, entity type or complex type, and AddProperties is told it is
		/// bound. Other parameters of a function flagged isCollection resolve the same way but
		/// unbound; otherwise only a complex type that is a PrimitiveProperty is accepted. An Edm.*
		/// type becomes one entry keyed by param.Id, unless it is a collection parameter of a
		/// function not flagged isCollection.
		/// </summary>
		private static bool ProcessParameterComplexTypes(SchemaInfo2 schema, ItemList<SchemaInfo2> schemas, KeyValueMap<string, FieldDescriptor> entityTypeLookup, ItemList<FieldDescriptor> sortedEntityTypes, ItemRecord param, int index, string typeName, bool isBound, bool isCollectionParameter, bool isCollection)
		{
			bool isAdded = false;
			if (!typeName.StartsWith("Edm."))
			{
				if (isBound && index == 0)
				{
					// A bound collection parameter goes through AddEnumeration, which reports
					// success even when no entity set matches the type.
					if (isCollectionParameter)
					{
						isAdded = AddEnumeration(schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, true, false);
					}
					else
					{
						SchemaEntryComparer entitySet = ODataRequestBuilder.FindNavigationEntity(schemas, typeName);
						// Each lookup runs only if the earlier ones found nothing. An entity set
						// therefore takes precedence over an entity type, both take precedence
						// over a complex type, and at most one of the three is non-null.
						SchemaNode2 entityType = entitySet != null ? null : ODataRequestBuilder.FindNavigationProperty(schemas, typeName);
						StructuralType complexType = entityType != null || entitySet != null ? null : ODataRequestBuilder.FindNavigationBinding(schemas, typeName);
						if (entitySet != null)
						{
							// The prefix param.Id + "." makes every nested entry key a dotted path
							// under the parameter, such as "order.Id".
							isAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, true, true, entitySet, entitySet.Node, (StructuralType) null, param.Id + ".", isAdded);
						}
						else if (complexType != null)
						{
							isAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, true, true, (SchemaEntryComparer) null, (SchemaNode2) null, complexType, param.Id + ".", isAdded);
						}
						else if (entityType != null)
						{
							isAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, true, true, (SchemaEntryComparer) null, entityType, (StructuralType) null, param.Id + ".", isAdded);
						}
						else
						{
							isAdded = false;
						}
					}
				}
				else if (isCollection)
				{
					SchemaEntryComparer entitySet = ODataRequestBuilder.FindNavigationEntity(schemas, typeName);
					SchemaNode2 entityType = entitySet != null ? null : ODataRequestBuilder.FindNavigationProperty(schemas, typeName);
					StructuralType complexType = entityType != null || entitySet != null ? null : ODataRequestBuilder.FindNavigationBinding(schemas, typeName);
					if (entitySet != null)
					{
						isAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, false, false, entitySet, entitySet.Node, (StructuralType) null, param.Id + ".", isAdded);
					}
					else if (complexType != null)
					{
						isAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, false, false, (SchemaEntryComparer) null, (SchemaNode2) null, complexType, param.Id + ".", isAdded);
					}
					else if (entityType != null)
					{
						isAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, false, false, (SchemaEntryComparer) null, entityType, (StructuralType) null, param.Id + ".", isAdded);
					}
					else
					{
						isAdded = false;
					}
				}
				else
				{
					StructuralType complexType = ODataRequestBuilder.FindNavigationBinding(schemas, typeName);
					if ((complexType != null) && (complexType is PrimitiveProperty))
					{
						isAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, false, false, (SchemaEntryComparer) null, (SchemaNode2) null, complexType, param.Id + ".", isAdded);
					}
					else
					{
						isAdded = false;
					}
				}
			}
			else if (!isCollection & isCollectionParameter)
			{
				isAdded = false;
			}
			else
			{
				isAdded = true;
				// isFirstBound is true only for index 0 of a bound function. The key, the property
				// name and the odata name are all param.Id.
				AddData(param.Id, entityTypeLookup, sortedEntityTypes, isCollectionParameter, isBound && index == 0, typeName, param.Id, (SchemaEntryComparer) null, param.Id, typeName, false);
			}
			return isAdded;
		}

		/// <summary>
		/// Records the parameter under param.Id, with the entity set's SortKey as a value, when an
		/// entity set of that type exists. It returns true either way, and its one caller passes
		/// isEnumeration as false.
		/// </summary>
		private static bool AddEnumeration(ItemList<SchemaInfo2> schemas, KeyValueMap<string, FieldDescriptor> entityTypeLookup, ItemList<FieldDescriptor> sortedEntityTypes, ItemRecord param, string typeName, bool isCollectionParameter, bool isFirstBound, bool isEnumeration)
		{
			SchemaEntryComparer entitySet = ODataRequestBuilder.FindNavigationEntity(schemas, typeName);
			if (entitySet != null)
			{
				AddData(param.Id, entityTypeLookup, sortedEntityTypes, isCollectionParameter, true, typeName, (string) null, entitySet, param.Id, typeName, isEnumeration);
			}
			return true;
		}

		/// <summary>
		/// Walks a complex or entity type, base types first, adding one entry per qualifying
		/// property under prefix. A complex type with a Prefix recurses into that base complex
		/// type, and an entity type recurses into its Parent. A root entity type without Members
		/// returns false at once, and base results only ever raise isAdded.
		/// </summary>
		private static bool AddProperties(SchemaInfo2 schema, ItemList<SchemaInfo2> schemas, KeyValueMap<string, FieldDescriptor> entityTypeLookup, ItemList<FieldDescriptor> sortedEntityTypes, ItemRecord param, string typeName, bool isCollectionParameter, bool isBoundParameter, bool includeAll, SchemaEntryComparer entitySet, SchemaNode2 entityType, StructuralType complexType, string prefix, bool isAdded)
		{
			bool baseAdded = false;
			ItemList<FeedProperty> properties = null;
			if (complexType != null)
			{
				properties = complexType.Properties;
				if (!StringUtil.Nm(complexType.Prefix))
				{
					StructuralType baseType = ODataRequestBuilder.FindNavigationBinding(schemas, complexType.Prefix);
					if (baseType != null)
					{
						baseAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, isBoundParameter, includeAll, entitySet, (SchemaNode2) null, baseType, prefix, isAdded);
					}
				}
			}
			else
			{
				if (entityType.IsRoot && entityType.Members.y() == 0)
				{
					return false;
				}
				properties = entityType.Members;
				if (entityType.Parent != null)
				{
					baseAdded = AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, isBoundParameter, includeAll, entitySet, entityType.Parent, (StructuralType) null, prefix, isAdded);
				}
			}
			if (!isAdded & baseAdded)
			{
				isAdded = baseAdded;
			}
			if ((complexType != null) && (complexType is PrimitiveProperty))
			{
				// A PrimitiveProperty type yields one Edm.String entry, marked as an enumeration,
				// for the parameter itself instead of its properties. Its OData type name swaps
				// the schema alias for the namespace: with alias "NS" and namespace "Sales.Model",
				// "NS.Color" becomes "Sales.Model.Color".
				string localCollectionFieldName = typeName;
				if (!StringUtil.Nm(schema.Alias) && localCollectionFieldName.StartsWith(schema.Alias))
				{
					localCollectionFieldName = localCollectionFieldName.Replace(schema.Alias, schema.Namespace);
				}
				// The bounds 0 and Length - 1 leave out the trailing dot that every caller appends
				// to prefix.
				AddData(StringUtil2.d(prefix, 0, prefix.Length - 1), entityTypeLookup, sortedEntityTypes, isCollectionParameter, isBoundParameter, "Edm.String", StringUtil2.d(prefix, 0, prefix.Length - 1), entitySet, param.Id, localCollectionFieldName, true);
				isAdded = true;
			}
			else
			{
				foreach (FeedProperty property in properties)
				{
					// Properties whose p is set are always added. The others are considered only
					// when includeAll and isBoundParameter are both false; for bound parameters
					// both are true, so only p properties become entries.
					if (!property.p)
					{
						if (!includeAll && !isBoundParameter)
						{
							// A property is skipped when S is set and T is not Edm.*. A T outside
							// Edm.* and Collection(Edm.*) that names a complex type is walked with
							// the prefix extended by J, so J values Address then City give the key
							// "order.Address.City".
							if (property.S && !property.T.StartsWith("Edm."))
							{
								continue;
							}
							if (!property.T.StartsWith("Edm.") && !property.T.StartsWith("Collection(Edm."))
							{
								StructuralType nestedType = ODataRequestBuilder.FindNavigationBinding(schemas, property.T);
								if (nestedType != null)
								{
									AddProperties(schema, schemas, entityTypeLookup, sortedEntityTypes, param, typeName, isCollectionParameter, isBoundParameter, includeAll, entitySet, (SchemaNode2) null, nestedType, prefix == null ? param.Id + "." : prefix + property.J + ".", isAdded);
								}
								// isAdded becomes true here even when no complex type is found or
								// the nested walk adds nothing.
								isAdded = true;
							}
							else
							{
								AddData(prefix + property.J, entityTypeLookup, sortedEntityTypes, isCollectionParameter, isBoundParameter, property.T, property.J, entitySet, param.Id, typeName, false);
								isAdded = true;
							}
						}
					}
					else
					{
						AddData(prefix + property.J, entityTypeLookup, sortedEntityTypes, isCollectionParameter, isBoundParameter, property.T, property.J, entitySet, param.Id, typeName, false);
						isAdded = true;
					}
				}
			}
			return isAdded;
		}

		/// <summary>
		/// Finds or creates the FieldDescriptor for key, so repeated keys from several overloads
		/// share one entry. It also collects each distinct entity set SortKey into that entry's
		/// Values.
		/// </summary>
		private static void AddData(string key, KeyValueMap<string, FieldDescriptor> entityTypeLookup, ItemList<FieldDescriptor> sortedEntityTypes, bool isCollection, bool isFirstBound, string typeName, string propertyName, SchemaEntryComparer entitySet, string parameterName, string odataTypeName, bool isEnumeration)
		{
			FieldDescriptor data = null;
			if (entityTypeLookup.ContainsKey(key))
			{
				data = entityTypeLookup.N(key);
			}
			else
			{
				data = new FieldDescriptor(isFirstBound, isCollection, typeName, key, parameterName, odataTypeName, isEnumeration);
				entityTypeLookup.N(key, data);
				bool contains = false;
				bool collectionIsLast = false;
				// This places a new first-bound entry. Once the scan meets an entry whose Alias
				// equals parameterName, R is called with the first later position whose Type sorts
				// after key or whose Alias differs. In that case the append below is skipped;
				// otherwise the entry goes at the end.
				if (isFirstBound && sortedEntityTypes.y() > 0)
				{
					for (int validation = 0; validation < sortedEntityTypes.y(); ++validation)
					{
						if (!collectionIsLast && sortedEntityTypes.C(validation).Alias.Equals(parameterName))
						{
							collectionIsLast = true;
						}
						if (collectionIsLast)
						{
							if (key.CompareTo(sortedEntityTypes.C(validation).Type) < 0 || !sortedEntityTypes.C(validation).Alias.Equals(parameterName))
							{
								sortedEntityTypes.R(data, validation);
								contains = true;
								break;
							}
						}
					}
				}
				if (!contains)
				{
					sortedEntityTypes.Add(data);
				}
			}
			if (entitySet != null)
			{
				// Values holds each SortKey once. Its count later decides whether
				// AddEntityTypeProperties writes a plain row, an associated-table row or an extra
				// "_table" row.
				if (data.Values == null || !data.Values.Contains(entitySet.SortKey))
				{
					if (data.Values == null)
					{
						data.Values = new ItemList2<string>();
					}
					data.Values.Add(entitySet.SortKey);
				}
			}
		}

		/// <summary>
		/// Writes one IN row per entry, in sortedEntityTypes order. A single collected entity set
		/// fills associatedTable, and several produce an extra row named Type + "_table" whose
		/// values list them. None gives a plain row.
		/// </summary>
		private void AddEntityTypeProperties(IStreamContext context, SchemaInfo2 schema, string procedureName, string returnType, ItemList<FieldDescriptor> sortedEntityTypes, ODataConnection2 connection)
		{
			foreach (FieldDescriptor data in sortedEntityTypes)
			{
				if (data.Values != null && data.Values.Ux() > 1)
				{
					WriteProcedureParameter(context, procedureName, data.Type, data.Name, "IN", (string) null, (string) null, data.Alias, data.Label, data.IsSelected, data.IsNullable, data.IsRequired, connection.GetSchemaName(), connection.GetCatalogName());
					SqlStringBuilder builder = new SqlStringBuilder();
					for (int i = 0; i < data.Values.Ux(); ++i)
					{
						// A comma goes before a value whenever the builder's W() is above zero.
						builder.OGI(builder.W() > 0 ? "," : "").OGI(data.Values.VI(i));
					}

					WriteProcedureParameter(context, procedureName, data.Type + "_table", data.Name, "IN", (string) null, builder.ToString(), data.Alias, data.Label, data.IsSelected, data.IsNullable, data.IsRequired, connection.GetSchemaName(), connection.GetCatalogName());
				}
				else
				{
					if (data.Values != null && data.Values.Ux() == 1)
					{
						WriteProcedureParameter(context, procedureName, data.Type, data.Name, "IN", data.Values.VI(0), (string) null, data.Alias, data.Label, data.IsSelected, data.IsNullable, data.IsRequired, connection.GetSchemaName(), connection.GetCatalogName());
					}
					else
					{
						WriteProcedureParameter(context, procedureName, data.Type, data.Name, "IN", (string) null, (string) null, data.Alias, data.Label, data.IsSelected, data.IsNullable, data.IsRequired, connection.GetSchemaName(), connection.GetCatalogName());
					}
				}
			}
		}

		/// <summary>
		/// Writes the RESULT_COLUMN rows for one type at the given dotted path. An Edm.* type, or a
		/// Collection(...) left wrapped, becomes a single row. Otherwise an entity type goes to
		/// HandleNavigation, a PrimitiveProperty complex type becomes one row, and any other
		/// complex type goes to WriteReturnParameters; a type found as neither writes nothing.
		/// </summary>
		private void AddParameterForActionParameter(IStreamContext context, SchemaInfo2 schema, ItemList<SchemaInfo2> schemas, string procedureName, string typeName, string parameterName, bool isCollectionResult, bool isTopLevel, ODataConnection2 connection)
		{
			bool isCollection = false;
			// The wrapper is removed only under the StringUtil.Nm check on parameterName.
			// BindActions passes null here, while nested calls pass a dotted name.
			if (typeName.StartsWith("Collection(") && StringUtil.Nm(parameterName))
			{
				typeName = StringUtil2.d(typeName, 11, typeName.Length - 1);
				isCollection = true;
			}
			if (!typeName.StartsWith("Edm.") && !typeName.StartsWith("Collection("))
			{
				SchemaNode2 entityType = ODataRequestBuilder.FindNavigationProperty(schemas, typeName);
				if (entityType == null)
				{
					StructuralType complexType = ODataRequestBuilder.FindNavigationBinding(schemas, typeName);
					if (complexType != null)
					{
						if (complexType is PrimitiveProperty)
						{
							WriteProcedureParameter(context, procedureName, parameterName, typeName, "RESULT_COLUMN", (string) null, (string) null, parameterName, typeName, false, isCollection, false, connection.GetSchemaName(), connection.GetCatalogName());
						}
						else
						{
							WriteReturnParameters(schema, schemas, context, complexType, procedureName, parameterName, isCollectionResult, false, isTopLevel, connection);
						}
					}
				}
				else
				{
					HandleNavigation(schema, schemas, context, entityType, procedureName, parameterName, isCollectionResult, false, connection);
				}
			}
			else
			{
				if (isCollectionResult)
				{
					// other:iscollection is added to the row before WriteProcedureParameter
					// finishes it.
					context.hz("other:iscollection", "true");
				}
				WriteProcedureParameter(context, procedureName, parameterName, typeName, "RESULT_COLUMN", (string) null, (string) null, parameterName, typeName, false, isCollection, false, connection.GetSchemaName(), connection.GetCatalogName());
			}
		}

		/// <summary>
		/// Writes the members of the Parent chain first, so base-type columns come before derived
		/// ones. Each member then recurses with its J appended to the path.
		/// </summary>
		private void HandleNavigation(SchemaInfo2 schema, ItemList<SchemaInfo2> schemas, IStreamContext context, SchemaNode2 entityType, string procedureName, string prefix, bool isCollectionResult, bool isNested, ODataConnection2 connection)
		{
			if (entityType.Parent != null)
			{
				HandleNavigation(schema, schemas, context, entityType.Parent, procedureName, prefix, isCollectionResult, isNested, connection);
			}
			foreach (FeedProperty property in entityType.Members)
			{
				// With prefix "Order" and J "Id" the path is "Order.Id", which
				// WriteProcedureParameter writes as "Order_Id" with other:heirarchy set.
				AddParameterForActionParameter(context, schema, schemas, procedureName, property.T, (!StringUtil.Nm(prefix) ? prefix + "." : "") + property.J, isCollectionResult, false, connection);
			}
		}

		/// <summary>
		/// Expands a complex result type. A base type named by Prefix is looked up as an entity
		/// type and written first; then each property recurses through
		/// AddParameterForActionParameter.
		/// </summary>
		protected internal virtual void WriteReturnParameters(SchemaInfo2 schema, ItemList<SchemaInfo2> schemas, IStreamContext context, StructuralType complexType, string procedureName, string prefix, bool isCollectionResult, bool isNested, bool isTopLevel, ODataConnection2 connection)
		{
			if (!StringUtil.Nm(complexType.Prefix))
			{
				SchemaNode2 baseType = ODataRequestBuilder.FindNavigationProperty(schemas, complexType.Prefix);
				if (baseType != null)
				{
					HandleNavigation(schema, schemas, context, baseType, procedureName, prefix, isCollectionResult, isNested, connection);
				}
			}
			bool unwrapCollection = false;
			// At top level, for a non-collection result, a single property holding a collection of
			// a non-Edm type is reduced to its element type so its members become columns. If two
			// such properties exist, neither is reduced.
			if (isTopLevel && !isCollectionResult)
			{
				foreach (FeedProperty property in complexType.Properties)
				{
					if (!unwrapCollection && property.T.StartsWith("Collection(") && !property.T.StartsWith("Collection(Edm."))
					{
						unwrapCollection = true;
					}
					else if (unwrapCollection && property.T.StartsWith("Collection(") && !property.T.StartsWith("Collection(Edm."))
					{
						unwrapCollection = false;
						break;
					}
				}
			}
			foreach (FeedProperty property in complexType.Properties)
			{
				string propertyType = property.T;
				if (unwrapCollection && property.T.StartsWith("Collection(") && !property.T.StartsWith("Collection(Edm."))
				{
					propertyType = StringUtil2.d(propertyType, 11, propertyType.Length - 1);
				}
				if (!propertyType.StartsWith("Edm.") && !propertyType.StartsWith("Collection(") && ODataRequestBuilder.FindNavigationProperty(schemas, propertyType) == null)
				{
					StructuralType nestedType = ODataRequestBuilder.FindNavigationBinding(schemas, propertyType);
					// A property whose type is this same complex type is skipped, since recursing
					// into it would call WriteReturnParameters on the same type without end.
					if ((nestedType != null) && (nestedType == complexType))
					{
						continue;
					}
				}
				AddParameterForActionParameter(context, schema, schemas, procedureName, propertyType, (!StringUtil.Nm(prefix) ? prefix + "." : "") + property.J, isCollectionResult, false, connection);
			}
		}

		/// <summary>
		/// Writes one row for a procedure parameter or result column. ParameterName has its dots
		/// replaced by underscores, or becomes "output" when null or empty; a dotted name such as
		/// "order.Address" also sets other:heirarchy. Collections are typed "string" with their
		/// OData type wrapped as "Collection(...)". Other types map dataType through
		/// EdmTypeMapper2.GetTypeCode and EdmTypeMapper.N.
		/// </summary>
		protected internal virtual void WriteProcedureParameter(IStreamContext context, string procedureName, string parameterName, string dataType, string direction, string associatedTable, string values, string odataParamName, string odataParamType, bool isFirstBound, bool isCollection, bool isEnumeration, string schemaName, string catalogName)
		{
			context.hz("BaseSchemaName", schemaName);
			context.hz("BaseCatalogName", catalogName);
			context.hz("ProcedureName", procedureName);
			context.hz("ParameterName", parameterName != null && parameterName.Length > 0 ? parameterName.Replace('.', '_') : "output");
			if (isCollection)
			{
				context.hz("DataTypeName", "string");
			}
			else
			{
				context.hz("DataTypeName", EdmTypeMapper.N(EdmTypeMapper2.GetTypeCode(dataType, EnableUuidDataType)));
			}
			context.hz("Direction", direction);
			if ((parameterName != null) && (parameterName.IndexOf('.') > 0))
			{
				context.hz("other:heirarchy", parameterName);
			}
			if (!StringUtil.Nm(associatedTable))
			{
				context.hz("other:associatedtable", associatedTable);
			}
			if (!StringUtil.Nm(values))
			{
				context.hz("other:values", values);
			}
			// other:odataparamname is written only when it differs from the procedure name.
			if (!StringUtil.Nm(odataParamName) && !procedureName.Equals(odataParamName))
			{
				context.hz("other:odataparamname", odataParamName);
			}
			if (isCollection)
			{
				context.hz("other:odataparamtype", "Collection(" + odataParamType + ")");
			}
			else
			{
				context.hz("other:odataparamtype", odataParamType);
			}
			if (isEnumeration)
			{
				context.hz("other:isenumeration", "true");
			}
			if (isFirstBound)
			{
				context.hz("other:isfirstbound", "true");
			}
			// A first-bound collection row that has an associated table and whose name does not
			// end in "_table" is finished through ph().Dh("*") instead of pY().
			if (isFirstBound & isCollection && !parameterName.EndsWith("_table") && !StringUtil.Nm(associatedTable))
			{
				context.ph().Dh("*");
			}
			else
			{
				context.pY();
			}
		}
	}
}
