/*
 * Segment data handler that turns XML segment descriptions into segment objects. ObjectBaseSet
 * must run first: it fills a local cache with the existing segments and picks a function processor
 * from the handle, or a standard one. The XML Add reads the segment's fields and folds the flag
 * names into a Flags value. It then rejects segments that match excluded flags and passes the rest
 * to the string Add. That method generates the object, caches it and hands it to the base Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;

using TorneTec.Hbc.Data;

using torneTec.EIF.Tools;
using torneTec.EIF.XmlImporter;
using torneTec.EIF.Dataobject.Definitions.Segment;
using torneTec.EIF.Dataobject.Definitions;
using torneTec.EIF.Datahandler.Application;

namespace torneTec.EIF.Datahandler.Application.Generator
{
	class Segment : torneTec.EIF.Datahandler.Palladion.Datahandler, ISegment, iDatahandler
	{
		/// <summary>
		/// "Flags" is read as a nested element whose child names become flag words; Priority and
		/// ContentAddress carry "" as their third schema value, which Add tests for.
		/// </summary>
		private static XMLImporter.XMLImportSchema[] torneTec_EIF_SegmentType = new XMLImporter.XMLImportSchema[] {
			new XMLImporter.XMLImportSchema( "Name", XMLImporter.XMLNodeImportType.type ),
			new XMLImporter.XMLImportSchema( "Address", XMLImporter.XMLNodeImportType.type ),
			new XMLImporter.XMLImportSchema( "Length", XMLImporter.XMLNodeImportType.type ),
			new XMLImporter.XMLImportSchema( "Flags", XMLImporter.XMLNodeImportType.nested ),
			new XMLImporter.XMLImportSchema( "Priority", XMLImporter.XMLNodeImportType.type, "" ),
			new XMLImporter.XMLImportSchema( "ContentAddress", XMLImporter.XMLNodeImportType.type, "" )
		};

		/// <summary>
		/// Read from the Flags/Flash element, with "0xFF" as its third schema value.
		/// </summary>
		private static XMLImporter.XMLImportSchema[] torneTec_EIF_SegmentType_Flags_Flash = new XMLImporter.XMLImportSchema[] {
			new XMLImporter.XMLImportSchema( "EraseByte", XMLImporter.XMLNodeImportType.type, "0xFF" ),
		};

		private List<IObjectBase> cache = null;
		private torneTec.EIF.Action.IFFunctionProcessor iFunctionProcessor;

		public Segment(object baseObject)
			: base(baseObject)
		{
		}

		public override bool ObjectBaseSet(Container handle, Container flags)
		{
			if (!base.ObjectBaseSet(handle, flags))
				return false;

			// With no current object the cache holds the relation's top nodes, otherwise that
			// object's children.
			if (null == iObjectBase)
				cache = new List<IObjectBase>(iRel.TopNodes);
			else
				cache = new List<IObjectBase>(iRel.Children(iObjectBase));

			iFunctionProcessor = handle.Get<torneTec.EIF.Action.IFFunctionProcessor>() ?? new torneTec.EIF.Action.FunctionProcessorStandard2();

			return InitAccessors(handle, flags);
		}

		protected bool InitAccessors(Container handle, Container flags)
		{

			return true;
		}

		public Container Add(XmlNode xNode, Container flags)
		{
			Dictionary<string, List<string>> importData = XMLImporter.GetXMLContent(xNode, torneTec_EIF_SegmentType);

			// The starting flags come from the container, and flag names in the XML are OR-ed onto
			// them; "Exclude" holds the flags that reject a segment.
			Flags segFlags = flags.Get<Flags>();
			Flags exclude = flags.Get<Flags>("Exclude");
			int priority = 0;

			if (importData["Flags"].Contains("Code"))
				segFlags |= Flags.Code;
			if (importData["Flags"].Contains("Data"))
				segFlags |= Flags.Data;
			if (importData["Flags"].Contains("Parameter"))
				segFlags |= Flags.Parameter;

			// Memory Type
			if (importData["Flags"].Contains("Free"))
				segFlags |= Flags.Free;
			if (importData["Flags"].Contains("Reserved"))
				segFlags |= Flags.Reserved;
			if (importData["Flags"].Contains("RAM"))
				segFlags |= Flags.Ram;

			// Read only or Read/Write
			if (importData["Flags"].Contains("Flash"))
			{
				segFlags |= Flags.Flash;
				XmlNode flagNode = xNode.SelectSingleNode("Flags/Flash");
				// Without a Flags/Flash element the segment node itself is searched for EraseByte.
				Dictionary<string, List<string>> flashFlags = XMLImporter.GetXMLContent(flagNode ?? xNode, torneTec_EIF_SegmentType_Flags_Flash);
				byte eraseByte = (byte)Action.Action.ProcessAction(iFunctionProcessor, flashFlags["EraseByte"][0]);
				// Only 0 and 255 change the flags: 0 adds Write next to Flash, 255 keeps Flash
				// alone, and any other erase byte leaves them as they were.
				switch (eraseByte)
				{
					case 0:
						segFlags |= Flags.Flash | Flags.Write;
						break;
					case 255:
						segFlags |= Flags.Flash;
						break;
					default:
						break;
				}
			}
			// Relocateable or Nonrelocateable
			if (importData["Flags"].Contains("Relocateable"))
				segFlags |= Flags.Relocateable;

			// Addressed with GOT: yes/no
			if (importData["Flags"].Contains("GOT"))
				segFlags |= Flags.Relative;

			// 16 Bit or 32 Bit
			if (importData["Flags"].Contains("U32"))
				segFlags |= Flags.U32;

			// Change Endianess
			if (importData["Flags"].Contains("LittleEndian"))
				segFlags |= Flags.LittleEndian;
			if (importData["Flags"].Contains("BigEndian"))
				segFlags |= Flags.BigEndian;

			// Forced loading with Overwrite
			if (importData["Flags"].Contains("Overwrite"))
				segFlags |= Flags.Overwrite;

			// Priority
			if ("" != importData["Priority"][0])
				priority = (int)Action.Action.ProcessAction(iFunctionProcessor, importData["Priority"][0]);

			// Any shared bit rejects the segment: Code|Flash|Write against an exclude of Write
			// returns Success false with a null object, and nothing is generated or cached.
			if (0 != (exclude & segFlags))
				return handle.Clone().Add("Success", false).Add(typeof(IObjectBase), null);

			Container newFlags = flags.Clone().Add(segFlags);

			return this.Add(
				importData["Name"][0],
				importData["Address"][0],
				importData["Length"][0],
				newFlags,
				priority,
				importData["ContentAddress"][0]
			);
		}

		public Container Add(string name, string address, string length, Container flags, int priority, string contentAddress)
		{
			IObjectBase obj = null;
			Flags segFlags = flags.Get<Flags>();
			// A null or empty content address both use the four-argument generator call; only a
			// non-empty one is passed as a fifth argument.
			if (null == contentAddress)
				obj = iGen.Generate<IObjectBase>(name, address, length, segFlags);
			else if ("" == contentAddress)
				obj = iGen.Generate<IObjectBase>(name, address, length, segFlags);
			else
				obj = iGen.Generate<IObjectBase>(name, address, length, segFlags, contentAddress);

			cache.Add(obj);


			return base.Add(true, obj, flags);
		}
	}
}
