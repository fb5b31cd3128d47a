/*
 * Builds software-module objects from XML or plain values and checks whether modules can be placed
 * under a parent. The Generate overloads funnel into one another: a node list is walked node by
 * node, each node is parsed against a three-field schema, and the values reach a generator
 * resolved from the Handle or the data aspect. CanAdd for a list stops at the first failing
 * module. CanAdd for one module resolves segment relations for the parent (destination side) and
 * the module (source side), derives Segmentable accessors per flag combination, then runs a
 * hole-conflict check before a code-allocation check.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using torneTec.EIF.Dataobject.Definitions.SWModule;
using TorneTec.Hbc.Data;
using torneTec.EIF.Dataobject.Definitions.Segment;
using System.Linq;
using torneTec.EIF.XmlImporter;

namespace torneTec.EIF.Datahandler.Application.Function
{
	public class SWModule
	{			
		/// <summary>
		/// n is only the initial capacity of the list; the result holds one object per node in
		/// xNodes, whatever n is.
		/// </summary>
		public static IEnumerable<IObjectBase> Generate(Container Handle, int n, XmlNodeList xNodes, String package, Container flags)
		{
			var list = new List<IObjectBase>(n);
			foreach (XmlNode xNode in xNodes)
			{
				list.Add(Generate(Handle, xNode, package, flags));
			}			
			return list;
		}

		/// <summary>
		/// All three elements are mandatory, and only the first value of each is passed on to the
		/// generator.
		/// </summary>
		private static XMLImporter.XMLImportSchema[] torneTec_EIF_SWModuleType = new XMLImporter.XMLImportSchema[]
		{				            
			new XMLImporter.XMLImportSchema("Name", XMLImporter.XMLNodeImportType.MANDATORY),
			new XMLImporter.XMLImportSchema("Version", XMLImporter.XMLNodeImportType.MANDATORY),
			new XMLImporter.XMLImportSchema("BaseSystemName", XMLImporter.XMLNodeImportType.MANDATORY)			
		};
		public static IObjectBase Generate(Container Handle, XmlNode xNode, string package, Container flags)
		{	
			Dictionary<string, List<string>> Content = 
				XMLImporter.GetXMLContent(xNode, torneTec_EIF_SWModuleType);
			var iObject = Generate(Handle,
								Content["Name"][0],
								Content["Version"][0],
								Content["BaseSystemName"][0],
								package,
								flags);
			return iObject;
		}

		/// <summary>
		/// A generator registered in Handle under this key takes precedence over the data aspect's
		/// default one.
		/// </summary>
		public static IObjectBase Generate(Container Handle, String name, String version, String baseSystemName, String package, Container flags)
		{
			var Access = Handle.Get<Access>();
			var g = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_SWModule") ?? 
				Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_SWModule");				
			return g.Generate(name, version, baseSystemName, package);
		}

		/// <summary>
		/// An empty list yields Success. Any result other than the Success instance ends the loop,
		/// so later modules are not checked.
		/// </summary>
		public static IResult CanAdd(Container Handle, IEnumerable<IObjectBase> iObjectList, IObjectBase iObjectParent, Container flags)
		{
			foreach (IObjectBase iObject in iObjectList)
			{
				var result = CanAdd(Handle, iObject,iObjectParent,flags);
				if (TorneTec.Hbc.Data.Helpers.Misc.Result.Success != result)
				{					
					return result ;
				}
			}

			return TorneTec.Hbc.Data.Helpers.Misc.Result.Success;
		}

		public static IResult CanAdd(Container Handle, IObjectBase iObject, IObjectBase iObjectParent, Container flags)
		{
			var Access = Handle.Get<Access>();
			// Each side falls back in the same order: a side-specific key in Handle, then the
			// shared Segment key, then a new accessor from the data aspect.
			var rOccurrenceSegmentDestination =
				Handle.Get<IRelationAccessor>("torneTec_EIF_Segment_Destination") ??
				Handle.Get<IRelationAccessor>("torneTec_EIF_Segment") ??
				Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Segment", Handle);
			var rOccurrenceSegmentSource =
				Handle.Get<IRelationAccessor>("torneTec_EIF_Segment_Source") ??
				Handle.Get<IRelationAccessor>("torneTec_EIF_Segment") ??
				Access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_Segment", Handle);

			// The parent is viewed through the destination segment relation and the module through
			// the source relation, so the two sides can be compared.
			var rOccurrence = Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", Handle, iObjectParent, rOccurrenceSegmentDestination);
			var rOccurrenceSW = Access.DataAspect.GetRelationAccessor("torneTec_EIF_TopNodes", Handle, iObject, rOccurrenceSegmentSource);

			//flags
			var dw = Flags.Destination | Flags.Aligned | Flags.Word;
			var dh = Flags.Destination | Flags.Aligned | Flags.Halfword;
			var dsw = Flags.Destination | Flags.SingleByteAligned | Flags.Word;
			var dsh =
				Flags.Destination | Flags.SingleByteAligned | Flags.Halfword;

			var sw = Flags.Source | Flags.Aligned | Flags.Word;
			var sh = Flags.Source | Flags.Aligned | Flags.Halfword;
			var ssw = Flags.Source | Flags.SingleByteAligned | Flags.Word;
			var ssh = Flags.Source | Flags.SingleByteAligned | Flags.Halfword;
			
			//fill holes
			var dHole = Flags.Destination;
			var sHole = Flags.Source;

			var rOccurence_DWord = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrence, dw, 0);
			var rOccurence_DHalf = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrence, dh, 0);
			var rOccurence_DSWord = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrence, dsw, 0);
			var rOccurence_DSHalf = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrence, dsh, 0);

			var rOccurence_Slave_Hole = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrence, 0, dHole);

			var rOccurenceSW_SWord = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrenceSW, sw, 0);
			var rOccurenceSW_SHalf = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrenceSW, sh, 0);
			var rOccurenceSW_SSWord = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrenceSW, ssw, 0);
			var rOccurenceSW_SSHalf = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrenceSW, ssh, 0);

			var rOccurenceSW_Slave_Hole = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, rOccurrenceSW, 0, sHole);

			// The relations are added to a clone, so the caller's Handle is left unchanged.
			var handle = Handle.Clone();
			//Add the relations of each data entity for both, code and data
			handle.Add("torneTec_EIF_Segmentable", typeof(IRelationAccessor), rOccurenceSW_Slave_Hole);
			handle.Add("torneTec_EIF_Segmentable_Slave", typeof(IRelationAccessor), rOccurence_Slave_Hole);

			// Built from the module's source holes and the parent's destination holes. Any child
			// it yields for the module is reported as a conflict with static segments.
			var rOccurenceHole = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", handle, new Func<UInt64, UInt64, List<IObjectBase>, IObjectBase>(GenerateSegment), "First,Second,TouchingSet", flags);
			var checkOccurencesHole = rOccurenceHole.Children(iObject);

			if (checkOccurencesHole.Any())
			{
				return new TorneTec.Hbc.Data.Helpers.Misc.Result(false, "SW Module conflicts with static segments");
			}
						
			// A fresh clone of the caller's Handle, so the hole-check entries are not carried into
			// the word check.
			handle = Handle.Clone();
			//Add the relations of each data entity for both, code and data
			handle.Add("torneTec_EIF_Segmentable", typeof(IRelationAccessor), rOccurenceSW_SWord);
			handle.Add("torneTec_EIF_Segmentable_Slave", typeof(IRelationAccessor), rOccurence_DWord);

			var rOccurenceDWord = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", handle, new Func<UInt64, UInt64, List<IObjectBase>, IObjectBase>(GenerateSegment), "First,TouchingSet", flags);			
			var checkOccurencesDWord = rOccurenceDWord.Children(iObject);

			// The check passes only if the derived accessor yields as many children as the module
			// has source word-aligned segments. For example, 3 module segments against 2 derived
			// children fails.
			if (checkOccurencesDWord.Count() != rOccurenceSW_SWord.Children(iObject).Count())
			{
				return new TorneTec.Hbc.Data.Helpers.Misc.Result(false, "Not able to allocate required code ROM");
			}		

			return TorneTec.Hbc.Data.Helpers.Misc.Result.Success;
		}

		/// <summary>
		/// Segment factory passed to both derived Segmentable accessors in CanAdd. It returns null
		/// for every address range and source list.
		/// </summary>
		private static IObjectBase GenerateSegment(UInt64 AddressNew, UInt64 AddressEndNew, List<IObjectBase> Sources)
		{
			return null;
		}

	}
}
