/*
 * Builds software-module action objects through the generator registered as
 * "torneTec_EIF_SWModule_Actions". That generator comes from the handle container when present,
 * and otherwise from the data aspect of its Access. Actions come either from a name and action
 * string pair, or from XML nodes read with a fixed schema of four action kinds. Each parsed entry
 * goes to the same generator, and only non-null results are collected. The node-list overload
 * concatenates the results of each node.
 */
using System.Collections.Generic;

using System.Xml;

using TorneTec.Hbc.Data;

using torneTec.EIF.XmlImporter;
using System;

namespace torneTec.EIF.Datahandler.Application.Function
{
	public class SWModuleActions
	{
		/// <summary>
		/// Import schema holding the four action element names read from a module node, each given
		/// string.Empty as its third value.
		/// </summary>
		private static XMLImporter.XMLImportSchema[] torneTec_EIF_SWModuleActionsType = new XMLImporter.XMLImportSchema[] {
			new XMLImporter.XMLImportSchema( "SystemInitialization", XMLImporter.XMLNodeImportType.type, string.Empty ),
			new XMLImporter.XMLImportSchema( "ExportInitialization", XMLImporter.XMLNodeImportType.type, string.Empty ),
			new XMLImporter.XMLImportSchema( "ExportPreBinaryFileGeneration", XMLImporter.XMLNodeImportType.type, string.Empty ),
			new XMLImporter.XMLImportSchema( "ExportPostprocess", XMLImporter.XMLNodeImportType.type, string.Empty )
		};

		public static List<IObjectBase> Generate(Container Handle, int n, string name, string action, Container Flags)
		{
			List<IObjectBase> iObsResult = new List<IObjectBase>(n);
			// n is the repeat count as well as the capacity, so n = 3 yields three separately
			// generated actions for the same name and action, and n = 0 yields an empty list.
			for (int i = 0; i < n; i++)
			{
				iObsResult.Add(Generate(Handle, name, action, Flags));
			}
			return iObsResult;
		}

		public static IObjectBase Generate(Container Handle, string name, string action, Container Flags)
		{
			return Generate(Handle, name, action);
		}

		public static IObjectBase Generate(Container Handle, string name, string action)
		{			
			Access Access = Handle.Get<Access>();
			IGenerator<IObjectBase> iGenSWModule_Actions = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_SWModule_Actions")
				?? Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_SWModule_Actions");

			return iGenSWModule_Actions.Generate<IObjectBase>(name, action );
		}

		// Generate from XmlNodeList
		public static List<IObjectBase> Generate(Container handle, int n, XmlNodeList XmlNodes, Container Flags)
		{
			// Here n only sizes the list, and the result length depends on how many actions each
			// node yields.
			List<IObjectBase> iObsResult = new List<IObjectBase>(n);

			foreach (XmlNode XmlNode in XmlNodes)
			{
				IEnumerable<IObjectBase> actions = Generate(handle, XmlNode, Flags);
				iObsResult.AddRange(actions);
			}

			return iObsResult;
		}

		public static IList<IObjectBase> Generate(Container Handle, XmlNode XmlNode, Container Flags)
		{
			Dictionary<string, List<string>> importData = XMLImporter.GetXMLContent(XmlNode, torneTec_EIF_SWModuleActionsType);
			Access Access = Handle.Get<Access>();
			IGenerator<IObjectBase> iGenSWModule_Actions = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_SWModule_Actions")
				?? Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_SWModule_Actions");
			IRelationAccessor iRel = Handle.Get<IRelationAccessor>("torneTec_EIF_SWModule_Actions")
				?? Access.DataAspect.GetRelationAccessor("torneTec_EIF_SWModule_Actions", Handle);

			IList< IObjectBase > result = new List<IObjectBase>();

			foreach (KeyValuePair<string, List<string>> action in importData)
			{
				// Each key is one schema element name, and only the first string collected for it
				// is used as the action.
				IObjectBase newAction = iGenSWModule_Actions.Generate<IObjectBase>(action.Key, action.Value[0]);
				if (null != newAction)
					result.Add(newAction);
			}
			return result;
		}

		public override string ToString()
		{
			return "torneTec_EIF_Datahandler_SWModule_Actions";
		}
	}
}
