/*
 * Builds memory data objects, either by merging overlapping segments through a segmentable
 * relation or by reading address and byte-content elements from XML. The constructor resolves the
 * Name, Address, AddressEnd and Content accessors and the memory generator from the container's
 * Access, and both Generate overloads rely on them. The relation overload gives the relation a
 * merge callback that lays source bytes out relative to a new start address. The XML overload
 * first tries to attach each block to segments of the given source relation, otherwise creates a
 * standalone object, then adds regenerated copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using TorneTec.Hbc.Data;
using torneTec.EIF.Action;
using torneTec.EIF.Tools;
using torneTec.EIF.XmlImporter;
using torneTec.EIF.Dataobject.Definitions;
using torneTec.EIF.Dataobject.Definitions.Memory;

namespace torneTec.EIF.Datahandler.Application.Function {

  public class Memory {

    Container Handle;
    Access Access;
    Access BaseAccess;
    public readonly IDataAccessor<string> iDatName;
    public readonly IDataAccessor<UInt64> iDatAddress;
    public readonly IDataAccessor<UInt64> iDatAddressEnd;
    public readonly IDataAccessor<IList<byte>> iDatContent;
    public readonly IGenerator<IObjectBase> iGenMemory;

    public Memory(Container Handle, Container Flags) {
      this.Handle = Handle;
      this.Access = Handle.Get<Access>();
      this.BaseAccess = Handle.Get<Access>("BaseAccess") ?? Handle.Get<Access>("DataKernel");
      iDatName = Access.DataAspect.GetDataAccessor<string>("Name");
      iDatAddress = Access.DataAspect.GetDataAccessor<UInt64>("Address");
      iDatAddressEnd = Access.DataAspect.GetDataAccessor<UInt64>("AddressEnd");
      iDatContent = Access.DataAspect.GetDataAccessor<IList<Byte>>("Content");
      iGenMemory = Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Memory");
    }
    public IEnumerable<IObjectBase> Generate(int n, IRelationAccessor iRelSegmentableSource, Flags Flags) {
      var iDatIns = new List<IObjectBase>();

      // Merge callback: returns one memory object whose content starts at AddressNew, or null as
      // soon as any source has null content.
      var iRelMemorySegmentable = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, iRelSegmentableSource, iRelSegmentableSource,
        new Func<ulong, ulong, List<IObjectBase>, IObjectBase>((AddressNew, AddressEndNew, Sources) => { // ConcatenateInv-function
          var Data = new List<byte>();
          int ilower = 0, iUpper = 0, midsize = 0;
          foreach (var mem in Sources) {
            IList<byte> SourceContent = iDatContent.GetValue(mem);
            UInt64 SourceAddress = iDatAddress.GetValue(mem);
            UInt64 SourceAddressEnd = iDatAddressEnd.GetValue(mem);
            // Per source, midsize counts leading source bytes before AddressNew, ilower is where
            // the first kept byte lands in Data, and iUpper is the number of bytes kept.
            ilower = iUpper = midsize = 0;
            if (SourceContent == null) {
              return null;
            }
            if (SourceAddress < AddressNew) {
              midsize = (int)(AddressNew - SourceAddress);
            } else {
              ilower = (int)(SourceAddress - AddressNew);
            }
            // Keeping stops at whichever end comes first. Example: AddressNew 0x100, AddressEndNew
            // 0x10F and a 12-byte source at 0xF8..0x103 give midsize 8, ilower 0 and iUpper 4, so
            // its bytes 8..11 become Data[0..3].
            if (SourceAddressEnd < AddressEndNew) {
              iUpper = (int)(SourceAddressEnd - SourceAddress + 1) - midsize;
            } else {
              iUpper = (int)(AddressEndNew - SourceAddress + 1) - midsize;
            }
            SourceContent = SourceContent.Skip(midsize).Take(iUpper).ToList();
            var i2 = 0;
            // Bytes overlapping what earlier sources wrote are overwritten, so later sources win,
            // and ilower moves past them.
            for (; ilower < Data.Count && i2 < SourceContent.Count; ilower++) {
              Data[ilower] = SourceContent[i2++];
            }
            // A gap before the source is zero-filled; e.g. a next source at 0x106 with 4 bytes
            // already in Data adds 2 zeros, then its bytes from index 6.
            for (var i = Data.Count; i < ilower; i++) {
              Data.Add(0);
            }
            Data.InsertRange(ilower, SourceContent.Skip(i2));
          }
          return iGenMemory.Generate(AddressNew, Data, Flags);
        }), "First,ExtendConcatenating,ConcatenateInv,Regenerate");        // iRelMemorySegmentable

      // TopNodes is appended n times; n of zero or less returns an empty list.
      for (int i = 0; i < n; i++) {
        iDatIns.AddRange(iRelMemorySegmentable.TopNodes);
      }
      return iDatIns;
    }

    static XMLImporter.XMLImportSchema[] torneTec_EIF_SWModule_MemoryType = new XMLImporter.XMLImportSchema[] {
        new XMLImporter.XMLImportSchema("Address", XMLImporter.XMLNodeImportType.Child),
        new XMLImporter.XMLImportSchema("Content", XMLImporter.XMLNodeImportType.Child),
        new XMLImporter.XMLImportSchema("Flags", XMLImporter.XMLNodeImportType.Attribute, "none")
      };

    /// <summary>
    /// For n above 1, each object built from the XML is regenerated n - 1 more times and null
    /// results are dropped, so 2 objects with n = 3 give up to 6.
    /// </summary>
    public IEnumerable<IObjectBase> Generate(int n, IRelationAccessor iRelSegmentableSource, XmlNodeList XmlNodes) {
      var iDatIns = new List<IObjectBase>();

      foreach (XmlNode XmlNode in XmlNodes) {
        Dictionary<string, List<string>> XMLContent = XMLImporter.GetXMLContent(XmlNode, torneTec_EIF_SWModule_MemoryType);
        // Enum.Parse combines comma-separated names and throws on a name the enum lacks.
        var Flags = (torneTec.EIF.Dataobject.Definitions.Memory.Flags)
            System.Enum.Parse(typeof(torneTec.EIF.Dataobject.Definitions.Memory.Flags),
              XMLContent["Flags"].ArrayToString(",", s =>  s));
        var MemAddress = (ActionExpression<ValueTypeUInt64>.GetValue(new FunctionProcessorStandard(), XMLContent["Address"][0],
            new Container("Flags", "")));
        // A node that fails this check, or whose byte block yields null, produces nothing and
        // raises no error.
        if (!!MemAddress) {
          var Bytes = XMLContent["Content"][0].ByteBlockToByteArray();
          if (Bytes != null) {
            var Content = new List<byte>(Bytes);
            var _hSegmentable = Handle.Clone();
            _hSegmentable.Add("torneTec_EIF_Segmentable", typeof(IRelationAccessor), iRelSegmentableSource);
            IRelationAccessor iRelSegment = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", _hSegmentable, (UInt64)MemAddress, new Container("Flags", "Flags"));
            int iDatInsCount = iDatIns.Count;
            foreach (var iRelSegmentTopNode in iRelSegment.TopNodes) {
              IObjectBase iObjectMemory = iGenMemory.Generate(iRelSegmentTopNode, (UInt64)MemAddress, Content, false);
              if (iObjectMemory != null) {
                iDatIns.Add(iObjectMemory);
              }
            }
            // A standalone object with the parsed Flags is made only when no top node yielded one.
            if (iDatIns.Count == iDatInsCount) {
              IObjectBase iObjectMemory = iGenMemory.Generate((UInt64)MemAddress, Content, Flags);
              if (iObjectMemory != null) { iDatIns.Add(iObjectMemory); }
            }
          }
        }
      }
      var iDats = new List<IObjectBase>(iDatIns);
      for (int i = 1; i < n; i++) {
        foreach (var iDat in iDatIns) {
          IObjectBase iDatTemp = iGenMemory.Generate(iDat); // re-generation
          if (iDatTemp != null) {
            iDats.Add(iDatTemp);
          }
        }
      }
      return iDats;
    }
  }
}
