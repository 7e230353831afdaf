/*
 * Lists an OData service's functions and actions as procedure rows, only when
 * UseDynamicStoredProcedures is on. Metadata is read with getfunctions set, and operations are
 * grouped by name through ProcedureParameterWriter.GroupBindingsByName. A group is written only if
 * HasMatchingBinding finds an overload whose parameters map, IsFunctionIncluded accepts its first
 * overload, and that name was not written before. The first overload supplies the return type,
 * HTTP method and input flags. entityTypeLookup and sortedEntityTypes are refilled per group,
 * while processedFunctions persists across schemas.
 */
using System;

namespace ODataProvider
{
	internal class ProcedureFunctionWriter : ODataRequestBuilder, CommandBase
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
			ODataResultReader metadata = new ODataResultReader();
			context.LO(metadata, Payload);
			ContentItem service = metadata.GetResultSet();
			CatalogActions(service, context);
			if (StringUtil.Nm(Connection.GetConnectionProperty("_DetectedODataVersion")))
			{
				Connection.SetConnectionProperty("_DetectedODataVersion", string.Concat(service.Score));
			}
		}

		private void CatalogActions(ContentItem service, IStreamContext context)
		{
			KeyValueMap<string, FieldDescriptor> entityTypeLookup = new KeyValueMap<string, FieldDescriptor>();
			ItemList<FieldDescriptor> sortedEntityTypes = new ItemList<FieldDescriptor>();
			foreach (SchemaInfo2 schema in service.Entries)
			{
				KeyValueMap<string, ItemList2<ItemNameComparer>> bindingTypeLookup = ProcedureParameterWriter.GroupBindingsByName(schema);
				if (schema.Operations != null)
				{
					KeyEnumerator bindingTypeEnumerator = bindingTypeLookup.v();
					while (bindingTypeEnumerator.OUI())
					{
						string bindingTypeName = (string) bindingTypeEnumerator.OUL();
						ItemList2<ItemNameComparer> functions = bindingTypeLookup.N(bindingTypeName);
						// Groups for which functions.Ux() is below 1 are skipped before VI(0) is
						// read.
						if (functions.Ux() < 1)
						{
							continue;
						}
						// Both collections are cleared because HasMatchingBinding adds to them,
						// and the associated-table check below must see only this group's entries.
						entityTypeLookup.Clear();
						sortedEntityTypes.Clear();
						ItemNameComparer actionCompositeInfo = functions.VI(0);
						bool isBound = ProcedureParameterWriter.HasMatchingBinding(schema, service.Entries, entityTypeLookup, sortedEntityTypes, functions);
						// processedFunctions keeps a name written for one schema from being
						// written again for another schema.
						if (processedFunctions.Contains(actionCompositeInfo.Name) || !isBound || !IsFunctionIncluded(actionCompositeInfo))
						{
							continue;
						}
						bool returnsComplexType = false;
						bool returnsCollection = false;
						bool isPrimitiveType = false;
						string resolvedType = actionCompositeInfo.DefaultValue;
						if (!StringUtil.Nm(actionCompositeInfo.DefaultValue))
						{
							// For a return type such as "Collection(NS.Order)", returnsCollection
							// becomes true. resolvedType is then cut with bounds 11 (the length of
							// "Collection(") and Length - 1, which bracket NS.Order. A type like
							// "Edm.String" sets isPrimitiveType instead.
							returnsCollection = actionCompositeInfo.DefaultValue.StartsWith("Collection(");
							isPrimitiveType = actionCompositeInfo.DefaultValue.StartsWith("Edm.");
						}
						if (returnsCollection)
						{
							resolvedType = StringUtil2.d(resolvedType, 11, resolvedType.Length - 1);
						}
						string collectionField = "";
						string complexTypeName = "";
						// Collection returns are resolved to a complex type only when
						// AllowComplexReturns is set.
						if (!returnsCollection || AllowComplexReturns)
						{
							if (!StringUtil.Nm(resolvedType))
							{
								StructuralType complexType = ODataRequestBuilder.FindNavigationBinding(service.Entries, resolvedType);
								if (complexType != null)
								{
									returnsComplexType = true;
									complexTypeName = complexType.Name;
									// collectionField ends as J of the only property whose T is
									// "Collection(" of a non-Edm type. A second such property
									// clears it and stops the loop, leaving other:returnsname
									// empty.
									if (!returnsCollection)
									{
										foreach (FeedProperty property in complexType.Properties)
										{
											if (StringUtil.Nm(collectionField) && property.T.StartsWith("Collection(") && !property.T.StartsWith("Collection(Edm."))
											{
												collectionField = property.J;
											}
											else if (!StringUtil.Nm(collectionField) && property.T.StartsWith("Collection(") && !property.T.StartsWith("Collection(Edm."))
											{
												collectionField = "";
												break;
											}
										}
									}
								}
							}
						}
						// For an IsKey group, the entry of the first parameter is checked. If that
						// entry has IsNullable and IsSelected set and exactly one collected value,
						// that value is written as the associated table.
						if (actionCompositeInfo.IsKey && actionCompositeInfo.Items.y() > 0 && entityTypeLookup.ContainsKey(actionCompositeInfo.Items.C(0).Id))
						{
							FieldDescriptor data = entityTypeLookup.N(actionCompositeInfo.Items.C(0).Id);
							if (data.IsNullable && data.IsSelected && data.Values.Ux() == 1)
							{
								Session.hz("other:associatedtable", data.Values.VI(0));
							}
						}
						bool containsComplexTypeInput = false;
						if (actionCompositeInfo.Items.y() > 0)
						{
							foreach (ItemRecord param in actionCompositeInfo.Items)
							{
								// Any parameter whose Text is not an Edm.* type sets
								// containsComplexTypeInput. NavigationViewWriter reads that flag
								// to leave the procedure out of procedure views.
								if (param.Text.StartsWith("Edm."))
								{
									continue;
								}
								containsComplexTypeInput = true;
								break;
							}
						}
						string httpMethod = null;
						// Namespace is used as the HTTP method as it stands when StringUtil.Nm
						// does not hold for it. Otherwise IsReadOnly picks "POST" and its absence
						// picks "GET".
						if (!StringUtil.Nm(actionCompositeInfo.Namespace))
						{
							httpMethod = actionCompositeInfo.Namespace;
						}
						else
						{
							httpMethod = actionCompositeInfo.IsReadOnly ? "POST" : "GET";
						}
						Session.hz("BaseSchemaName", Connection.GetSchemaName());
						Session.hz("BaseCatalogName", Connection.GetCatalogName());
						Session.hz("other:httpmethod", httpMethod);
						Session.hz("ProcedureName", actionCompositeInfo.Name);
						Session.hz("other:schemanamespace", schema.Namespace);
						if (returnsCollection)
						{
							Session.hz("other:returnscollection", "true");
						}
						if (returnsComplexType)
						{
							Session.hz("other:returnscomplextype", "true");
							Session.hz("other:returnsname", collectionField);
							Session.hz("other:returnscomplextypename", complexTypeName);
						}
						else if (isPrimitiveType)
						{
							Session.hz("other:returnsprimitivetype", "true");
						}
						Session.hz("other:containsComplexTypeInput", StringUtil.Nb(containsComplexTypeInput));
						if (StringUtil.Nm(Connection.GetConnectionProperty("_DetectedODataVersion")))
						{
							Connection.SetConnectionProperty("_DetectedODataVersion", string.Concat(service.Score));
						}
						Session.pY();
						// The name is recorded only after its row is written, so groups rejected
						// earlier leave the name free for a later schema.
						processedFunctions.Add(actionCompositeInfo.Name);
					}
				}
			}
		}

		/// <summary>
		/// Hook for subclasses to filter functions; here every function is included.
		/// </summary>
		protected internal virtual bool IsFunctionIncluded(ItemNameComparer function)
		{
			return true;
		}
		protected internal bool AllowComplexReturns;
		private ItemList2<string> processedFunctions = new ItemList2<string>();
	}
}
