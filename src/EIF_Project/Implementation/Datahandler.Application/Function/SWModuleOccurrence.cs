/*
 * Creates software-module occurrence objects in two ways. The address-based overloads build n
 * occurrences at one address and reuse cached symbols when the address is in the cache. The
 * XML-based overloads parse each node, then branch on its EntityGenerator value. The built-in
 * value resolves the Name to a symbol, takes that symbol's address and recursively builds Children
 * nodes under the new occurrence. Any other value hands the whole node to the named generator.
 */
using System;
using torneTec.EIF.Dataobject.Definitions.SWModule;
using TorneTec.Hbc.Data;
using System.Collections.Generic;
using System.Xml;
using torneTec.EIF.Tools;
using torneTec.EIF.XmlImporter;
using Occurrence = torneTec.EIF.Dataobject.Definitions.SWModule.Occurrence;

namespace torneTec.EIF.Datahandler.Application.Function
{
	public class SWModuleOccurrence
	{
		/// <summary>
		/// Every one of the n occurrences gets the same address, flags and cache.
		/// </summary>
		public static List<IObjectBase> Generate(Container Handle, int n, UInt64 address, Container Flags, Dictionary<UInt32, IEnumerable<IObjectBase>> SymbolsCache)
		{
			List<IObjectBase> iObjectList = new List<IObjectBase>(n);
			for (var i = 0; i < n; i++)
			{							
				iObjectList.Add(Generate(Handle, address, Flags, SymbolsCache));
			}
			return iObjectList;
		}

	    public static List<IObjectBase> Generate(Container Handle, int n,  UInt64 address, Occurrence.Flags Flags, Dictionary<UInt32, IEnumerable<IObjectBase>> SymbolsCache)
		{
			List<IObjectBase> iObjectList = new List<IObjectBase>(n);
			for (var i = 0; i < n; i++)
			{		                
				iObjectList.Add(Generate(Handle, address, Flags, SymbolsCache));
			}
			return iObjectList;
		}

		public static IObjectBase Generate(Container Handle, UInt64 address, Container Flags, Dictionary<UInt32, IEnumerable<IObjectBase>> SymbolsCache)
		{			
			// The occurrence flags are read from the Flags container by type, then the typed
			// overload does the work.
			var flags = Flags.Get<Occurrence.Flags>();			
			return Generate(Handle, address, flags, SymbolsCache);
		}

		public static IObjectBase Generate(Container Handle, UInt64 address, Occurrence.Flags flags, Dictionary<UInt32, IEnumerable<IObjectBase>> SymbolsCache)
		{
			var Access = Handle.Get<Access>();
			var gSWModuleOccurrence = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_Datahandler_SWModule_Occurrence") ?? 
				Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_SWModule_Occurrence");
				
			// The cache is keyed by the address cut to 32 bits. For example, 0x1_0000_0010 looks
			// up key 0x10.
			if (SymbolsCache.ContainsKey((uint)address))
				return gSWModuleOccurrence.Generate(SymbolsCache[((UInt32)address)], address, (UInt32)flags);
			else
				return gSWModuleOccurrence.Generate(address, (UInt32)flags);
		}

		/// <summary>
		/// A node whose symbol cannot be found adds a null entry, so the list can contain nulls.
		/// </summary>
		public static List<IObjectBase> Generate(Container handle, int n, XmlNodeList XmlNodes, Container Flags)
		{
			List<IObjectBase> iObjectList = new List<IObjectBase>(n);
			foreach (XmlNode XmlNode in XmlNodes)
			{
				IObjectBase iObject = Generate(handle, XmlNode, Flags);
				iObjectList.Add(iObject);
			}

			return iObjectList;
		}
		/// <summary>
		/// Name, EntityGenerator and Type must be present; Flags may occur several times.
		/// </summary>
		private static XMLImporter.XMLImportSchema[] torneTec_EIF_SWModule_OccurrenceType = new XMLImporter.XMLImportSchema[]
		{
			new XMLImporter.XMLImportSchema("Name", XMLImporter.XMLNodeImportType.MANDATORY),
			new XMLImporter.XMLImportSchema("EntityGenerator", XMLImporter.XMLNodeImportType.MANDATORY, "torneTec_EIF_Datahandler_SWModule_Occurrence"),
			new XMLImporter.XMLImportSchema("Type", XMLImporter.XMLNodeImportType.MANDATORY),
			new XMLImporter.XMLImportSchema("Flags", XMLImporter.XMLNodeImportType.MULTIPLE)
		};
		public static IObjectBase Generate(Container Handle, XmlNode XmlNode, Container Flags)
		{
			Dictionary<string, List<string>> Content 
				= XMLImporter.GetXMLContent(XmlNode, torneTec_EIF_SWModule_OccurrenceType);

			//For additional flags these are collected from xml  additional flags are defined as strings seperated by commata
			Occurrence.Flags flags = (Occurrence.Flags)Enum.Parse(typeof(Occurrence.Flags), ArrayHandler.ArrayToString(Content["Flags"], ",", (s) => s));

			Access Access = Handle.Get<Access>();
			IGenerator<IObjectBase> gSWModuleOccurrence = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_SWModule_Occurrence") ??
				Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_SWModule_Occurrence");

			IRelationAccessor rSWModuleOccurrence = Handle.Get<IRelationAccessor>("torneTec_EIF_SWModule_Occurrence") ?? 
				Access.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule_Occurrence");

			IRelationAccessor rSymbol = Handle.Get<IRelationAccessor>("torneTec_EIF_Datahandler_Symbol"); 

			IDataAccessor<UInt64> dAddress = Handle.Get<IDataAccessor<UInt64>>("Address") ?? 
				Access.DataAspect.GetDataAccessor<UInt64>("Address");
			
			//Generate object and its children
			IObjectBase iObject = null;
			IGenerator<IObjectBase> eg ;
			// Only this exact generator name takes the built-in path; any other value is
			// delegated.
			if (Content["EntityGenerator"][0] == "torneTec_EIF_Datahandler_SWModule_Occurrence")
			{
				// A separate container holds only Access, a null IObjectBase and the symbol
				// relation, so the name lookup does not see the caller's Handle entries.
				Container handle = new Container("torneTec_EIF_Nameable", "Handle for initializing nameable object");
				
				Container nameableFlags = new Container("torneTec_EIF_Nameable", " Handle containing initialization flags for nameable obect");
				
				handle.Add(typeof(Access), Access);
				handle.Add(typeof(IObjectBase), null);
				handle.Add("torneTec_EIF_Nameable", typeof(IRelationAccessor), rSymbol);

				IRelationAccessor r =
					Access.DataAspect.GetRelationAccessor("torneTec_EIF_Nameable", handle, Content["Name"][0], nameableFlags);
				// If several symbols match the name, only the first one is used below.
				List<IObjectBase> iObjectList = new List<IObjectBase>(r.TopNodes);

				//if the symbol can not be found in the database return null
				if (iObjectList.Count == 0)
					return null;
				
				IObjectBase iSymbolOccurrence = iObjectList[0];
				// The new occurrence is placed at the address stored on the matched symbol, not at
				// an address from the XML.
				UInt64 iAddress = dAddress.GetValue(iSymbolOccurrence);
	
				iObject = gSWModuleOccurrence.Generate(iAddress, flags);

				// Each Children element is built by this same method with the caller's Handle and
				// Flags container, not with the flags parsed above, and the results are related
				// under the new occurrence.
				XmlNodeList Children = XmlNode.SelectNodes("Children");
				if (0 < Children.Count)
				{
					IList<IObjectBase> iObjectChildren = Generate(Handle, Children.Count, Children, Flags);
					rSWModuleOccurrence.Add(iObjectChildren, iObject, null);
				}
			}
			else
			{

				// A generator registered in Handle under that name is preferred. Otherwise the
				// data aspect is asked, with Handle and Flags passed along.
				eg = (Handle.Get<IGenerator<IObjectBase>>(Content["EntityGenerator"][0]) ??
					Access.DataAspect.GetGenerator<IObjectBase>(Content["EntityGenerator"][0], new object[] { Handle, Flags }));

				// The delegated generator receives the whole node, and its result is returned as
				// is without any Children processing here.
				if (eg != null) return eg.Generate(XmlNode);

				throw new InvalidOperationException("No entity generator available for " + Content["EntityGenerator"][0]);
			}

			return iObject;
		}
		
		/// <summary>
		/// Returns a fixed identifier that does not depend on any instance state.
		/// </summary>
		public override string ToString()
		{
			return "torneTec_EIF_Datahandler_Function_SWModule_Occurrence";
		}

	}
}
