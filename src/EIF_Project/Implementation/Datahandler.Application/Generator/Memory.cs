/*
 * Keeps memory as a list of child segments, each with a start address, a byte content and flags
 * read through data accessors. ObjectBaseSet must run first: it binds the accessors and the
 * generator and prepares the SegmentableInt helper that Add and GetContent use for range tests and
 * merging. Add merges new bytes into the first child whose range connects to the new one, or
 * overlaps it when the Erase flag is set; if no child matches, it generates a new child.
 * GetContent copies bytes out of the first matching child, and its typed overloads combine 1, 2, 4
 * or 8 bytes into a number, with the first byte as the most significant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.EIF.Datahandler.Application.Function;
using torneTec.EIF.Datahandler.Palladion;
using torneTec.EIF.Dataobject.Definitions.Memory;
using torneTec.EIF.XmlImporter;

namespace torneTec.EIF.Datahandler.Application.Generator
{
    class Memory : Palladion.Datahandler, IMemory
    {
        /// <summary>
        /// The three accessors stay null until ObjectBaseSet has run, so no IMemory method works
        /// before that call.
        /// </summary>
        private IDataAccessor<UInt64> iDatAddress;
        private IDataAccessor<IList<Byte>> iDatContent;
        private IDataAccessor<UInt32> iDatFlags;
        /// <summary>
        /// Created on the first ObjectBaseSet call and reused on later calls.
        /// </summary>
        private SegmentableInt SegmentableInt;

        public Memory(Object baseObject) : base(baseObject)
        {
        }

        public override Boolean ObjectBaseSet(Container handle, Container flags)
        {
            if (!base.ObjectBaseSet(handle, flags)) return false;
            // Each accessor and the generator come from handle when it supplies one; otherwise
            // they are taken from the data aspect of the access object.
            this.iDatAddress = handle.Get<IDataAccessor<UInt64>>("Address") ?? this.access.DataAspect.GetDataAccessor<UInt64>("Address");
            this.iDatContent = handle.Get<IDataAccessor<IList<Byte>>>("Content") ?? this.access.DataAspect.GetDataAccessor<IList<Byte>>("Content");
            this.iDatFlags = handle.Get<IDataAccessor<UInt32>>("Flags") ?? this.access.DataAspect.GetDataAccessor<UInt32>("Flags");
            this.iGen = handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_Memory") ?? this.access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Memory");
            // Records the three accessor types with their names in handle, after the lookups above
            // have read from it.
            handle.Add(typeof (IDataAccessor<UInt64>), "Address");
            handle.Add(typeof (IDataAccessor<IList<Byte>>), "Content");
            handle.Add(typeof (IDataAccessor<UInt32>), "Flags");
            // The ?? keeps the existing helper when ObjectBaseSet is called again, so it is
            // initialised with the new handle rather than replaced.
            this.SegmentableInt = this.SegmentableInt ?? new SegmentableInt();
            this.SegmentableInt.ObjectBaseSet(handle, flags);
            // InitAccessors returns true, so the result is true whenever the base call succeeded.
            return this.InitAccessors(handle, flags);
        }

        protected Boolean InitAccessors(Container handle, Container flags)
        {
            return true;
        }

        #region IMemory implementation

        /// <summary>
        /// Children are checked in list order, and the first one that connects or overlaps takes
        /// the new bytes. The write then ends, so bytes that also touch a later child are merged
        /// into one child only. content is counted again for each test, so a lazy sequence is
        /// enumerated several times.
        /// </summary>
        public Container Add(UInt64 address, IEnumerable<Byte> content, Container flags)
        {
            Flags filter = flags.Get<Flags>();
            foreach (IObjectBase child in this.iChildren)
            {
                // A connecting range is merged whether or not Erase is set.
                if (this.SegmentableInt.IsConnecting(child, address, (UInt64) content.Count()))
                {
                    SegmentableInt.MergeInfo childSegmentInfo, foreignSegmentInfo;
                    this.SegmentableInt.MergeSegments(child, address, (UInt64) content.Count(), out childSegmentInfo, out foreignSegmentInfo);
                    IEnumerable<Byte> childData = this.iDatContent.GetValue(child);
                    childData = this.SegmentableInt.MergeData(childSegmentInfo, childData, foreignSegmentInfo, content);
                    this.iDatContent.SetValue(child, childData.ToArray());
                    return CreateHandle(true, child, flags);
                }

                if (this.SegmentableInt.IsOverlaping(child, address, (UInt64) content.Count()))
                {
                    // When Erase is not set, an overlapping write is refused: the handle is
                    // created with false on this object's own base, and the child keeps its data.
                    if ((filter & Flags.Erase) != Flags.Erase)
                    {
                        return CreateHandle(false, this.iObjectBase, flags);   
                    }
                    SegmentableInt.MergeInfo childSegmentInfo, foreignSegmentInfo;
                    this.SegmentableInt.MergeSegments(child, address, (UInt64) content.Count(), out childSegmentInfo, out foreignSegmentInfo);
                    IEnumerable<Byte> childData = this.iDatContent.GetValue(child);
                    childData = this.SegmentableInt.MergeData(childSegmentInfo, childData, foreignSegmentInfo, content);
                    this.iDatContent.SetValue(child, childData.ToArray());
                    return CreateHandle(true, child, flags);                        
                }
            }
            // No child touched the range, so a new segment is generated and appended. Later Add
            // and GetContent calls then see it.
            var c = this.iGen.Generate(address, content, filter);

            this.iChildren.Add(c);
            return base.Add(true, c, flags);
        }

        /// <summary>
        /// The requested length is content.Length, so the incoming length value is ignored. A child
        /// matches when it overlaps the range, has every bit of the "Filter" flags, and starts at
        /// or below address. For example, a child at 0x100 with 16 bytes, read at 0x10C into an
        /// 8-byte buffer, gives offset 12. length is cut to 4 and only content[0..3] are filled.
        /// </summary>
        public Boolean GetContent(UInt64 address, Container flags, ref Byte[] content, ref UInt32 length)
        {
            length = (UInt32) content.Length;
            Flags filter = flags.Get<Flags>("Filter");
            Flags op = flags.Get<Flags>();
            foreach (var child in this.iChildren)
            {
                if (this.SegmentableInt.IsOverlaping(child, address, (UInt64) length))
                {
                    var startAddress = this.iDatAddress.GetValue(child);
                    var data = this.iDatContent.GetValue(child).ToArray();
                    var flag = (Flags) this.iDatFlags.GetValue(child);
                    var bufferLength = (UInt64) data.Length;
                    // A zero filter matches any child flags. A child that starts after address is
                    // skipped even if it overlaps the range.
                    if ((filter & flag) == filter && startAddress <= address)
                    {
                        UInt64 offset = address - startAddress; 
                        // Limits the copy to the bytes left in this child, and the shortened
                        // length is returned through the ref parameter.
                        if (length > bufferLength - offset)
                        {
                            length = (UInt32)(bufferLength - offset);
                        }
                        // With CrossEndian the bytes are written in reverse: data[offset] lands in
                        // content[length-1].
                        if ((op & Flags.CrossEndian) == Flags.CrossEndian)
                        {
                            for (int i = 0; i < (Int32) length; i++)
                            {
                                content[(Int32) length - 1 - i] = data[i + (Int32) offset];
                            }
                        }
                        else
                        {
                            for (int i = 0; i < (Int32) length; i++)
                            {
                                content[i] = data[i + (Int32) offset];
                            }                            
                        }

                        // Bytes past the end of the first matching child are not filled in from
                        // neighbouring children.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads exactly 8 bytes and combines them with tmp[0] as the most significant. With the
        /// CrossEndian op, the reversal in GetContent makes the byte at address the least
        /// significant.
        /// </summary>
        public Boolean GetContent(UInt64 address, Container flags, ref UInt64 content)
        {
            Byte[] tmp = new Byte[8];
            UInt32 length = 8;
            Boolean result = GetContent(address, flags, ref tmp, ref length);
            // A read cut short by the end of a segment fails here instead of returning a partial
            // value.
            if (!result || length != 8)
            {
                return false;
            }
            // The 256ul literal makes the whole product ulong, so tmp[0] can be scaled by 2^56.
            content  = tmp[0] * 256ul * 256 * 256 * 256 * 256 * 256 * 256;
            content += tmp[1] * 256ul * 256 * 256 * 256 * 256 * 256;
            content += tmp[2] * 256ul * 256 * 256 * 256 * 256;
            content += tmp[3] * 256ul * 256 * 256 * 256;
            content += tmp[4] * 256ul * 256 * 256;
            content += tmp[5] * 256ul * 256;
            content += tmp[6] * 256ul;
            content += tmp[7];
            return true;
        }

        /// <summary>
        /// Same assembly for four bytes: bytes 0x12 0x34 0x56 0x78 give 0x12345678.
        /// </summary>
        public Boolean GetContent(UInt64 address, Container flags, ref UInt32 content)
        {
            Byte[] tmp = new Byte[4];
            UInt32 length = 4;
            Boolean result = GetContent(address, flags, ref tmp, ref length);
            if (!result || length != 4)
            {
                return false;
            }
            content  = (UInt32) (tmp[0] * 256 * 256 * 256);
            content += (UInt32) (tmp[1] * 256 * 256);
            content += (UInt32) (tmp[2] * 256);
            content += tmp[3];
            return true;
        }

        /// <summary>
        /// Bytes 0x12 0x34 give 0x1234, or 0x3412 when CrossEndian is set.
        /// </summary>
        public Boolean GetContent(UInt64 address, Container flags, ref UInt16 content)
        {
            Byte[] tmp = new Byte[2];
            UInt32 length = 2;
            Boolean result = GetContent(address, flags, ref tmp, ref length);
            if (!result || length != 2)
            {
                return false;
            }
            content  = (UInt16) (tmp[0] * 256);
            content += tmp[1];
            return true;
        }

        /// <summary>
        /// A single byte needs no ordering, so only the length check applies.
        /// </summary>
        public Boolean GetContent(UInt64 address, Container flags, ref Byte content)
        {
            Byte[] tmp = new Byte[1];
            UInt32 length = 1;
            Boolean result = GetContent(address, flags, ref tmp, ref length);
            if (!result || length != 1)
            {
                return false;
            }
            content  = tmp[0];
            return true;
        }

        #endregion

        #region XML-Data
        /// <summary>
        /// Import schema for a segment entry, with the node names Name, Address, Length, Flags,
        /// Priority and ContentAddress. Flags is imported with the Function type, and the last two
        /// are CDATA nodes with a third argument.
        /// </summary>
        private static XMLImporter.XMLImportSchema[] torneTec_EIF_SegmentType = {
                                                            new XMLImporter.XMLImportSchema("Name"),
                                                            new XMLImporter.XMLImportSchema("Address"),
                                                            new XMLImporter.XMLImportSchema("Length"),
                                                            new XMLImporter.XMLImportSchema("Flags", 
                                                                                XMLImporter.XMLNodeImportType.Function),
                                                            new XMLImporter.XMLImportSchema("Priority",
                                                                               XMLImporter.XMLNodeImportType.CDATA, 
                                                                                  ""),
                                                            new XMLImporter.XMLImportSchema("ContentAddress",
                                                                               XMLImporter.XMLNodeImportType.CDATA, 
                                                                                "")
                                                                    };

        /// <summary>
        /// Import schema for Flash segment flags: one CDATA node, EraseByte, with the argument
        /// "0xFF".
        /// </summary>
        private static XMLImporter.XMLImportSchema[] torneTec_EIF_SegmentType_Flags_Flash = {
                                                            new XMLImporter.XMLImportSchema("EraseByte",
                                                                               XMLImporter.XMLNodeImportType.CDATA, 
                                                                                "0xFF")
                                                                       };
        #endregion
    }
}
