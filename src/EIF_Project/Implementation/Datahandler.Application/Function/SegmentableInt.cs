/*
 * Treats objects as contiguous integer address ranges, read through three ulong data accessors
 * (Address, Length, AddressEnd). ObjectBaseSet must resolve these accessors before any other
 * instance method runs. IsOverlaping and IsConnecting compare one object's stored range with a
 * second range, given either as an object or as a raw address and length. MergeSegments uses those
 * tests to pick a merge case, rewrites the first object's Address and Length, and returns two
 * MergeInfo layouts that MergeData applies to the two data sequences. UpdateSegments separately
 * builds a segment hierarchy from relation accessors and collects conflicting pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using torneTec.EIF.Datahandler.Palladion;
using torneTec.EIF.Datahandler.Application.Relation;
using TorneTec.Hbc.Data.Helpers.Misc;
using TorneTec.Hbc.Data.Helpers;

namespace torneTec.EIF.Datahandler.Application.Function
{
  public class SegmentableInt : Palladion.Datahandler
  {
    /// <summary>
    /// These stay null until ObjectBaseSet succeeds, so calling a range method earlier fails on a
    /// null accessor.
    /// </summary>
    private IDataAccessor<ulong> iDatAddress;
    private IDataAccessor<ulong> iDatLength;
    private IDataAccessor<ulong> iDatAddressEnd;

    public SegmentableInt() : base(null) { }
    public SegmentableInt(object baseObject) : base(baseObject) { }

    /// <summary>
    /// Stops with false when the base setup fails, leaving the accessors unset. Each accessor is
    /// taken from the handle when present and otherwise requested from the data aspect under the
    /// same name; the three names are then registered on the handle as ulong accessors.
    /// </summary>
    public override bool ObjectBaseSet(Container handle, Container flags)
    {
      if (!base.ObjectBaseSet(handle, flags)) return false;

      iDatAddress   = handle.Get<IDataAccessor<ulong>>("Address")    ?? access.DataAspect.GetDataAccessor<ulong>("Address");
      iDatLength    = handle.Get<IDataAccessor<ulong>>("Length")     ?? access.DataAspect.GetDataAccessor<ulong>("Length");
      iDatAddressEnd= handle.Get<IDataAccessor<ulong>>("AddressEnd") ?? access.DataAspect.GetDataAccessor<ulong>("AddressEnd");

      handle.Add(typeof(IDataAccessor<ulong>), "Address");
      handle.Add(typeof(IDataAccessor<ulong>), "Length");
      handle.Add(typeof(IDataAccessor<ulong>), "AddressEnd");

      return true;
    }

    /// <summary>
    /// The second object's AddressEnd is not read; the overload below rebuilds its end from Address
    /// and Length.
    /// </summary>
    public bool IsOverlaping(IObjectBase iObject1, IObjectBase iObject2)
    {
      ulong cmpAddress = iDatAddress.GetValue(iObject2);
      ulong cmpLength  = iDatLength.GetValue(iObject2);

      return IsOverlaping(iObject1, cmpAddress, cmpLength);
    }
    /// <summary>
    /// Ranges are inclusive, and a zero length counts as the single address address2. Example: an
    /// object at 0x10..0x1F against address 0x18, length 8 (end 0x1F) passes the first test;
    /// against address 0x08, length 0x10 (end 0x17) the object's start lies inside the second range
    /// and passes the second test.
    /// </summary>
    public bool IsOverlaping(IObjectBase iObject1, ulong address2, ulong length2)
    {
      ulong currAddress    = iDatAddress.GetValue(iObject1);
      ulong currAddressEnd = iDatAddressEnd.GetValue(iObject1);
      ulong cmpAddressEnd  = address2 + (0 < length2 ? length2 - 1 : 0);

      if      (address2            >= currAddress && address2            <= currAddressEnd) return true;
      else if (currAddress         >= address2    && currAddress         <= cmpAddressEnd ) return true;
      else                                                                                     return false;
    }


    public bool IsConnecting(IObjectBase iObject1, IObjectBase iObject2)
    {
      ulong cmpAddress = iDatAddress.GetValue(iObject2);
      ulong cmpLength = iDatLength.GetValue(iObject2);

      return IsConnecting(iObject1, cmpAddress, cmpLength);
    }

    /// <summary>
    /// True only when the ranges touch without sharing an address, in either order. Example: an
    /// object at 0x10..0x1F with address2 0x20 matches the second test; with address2 0x08 and
    /// length 8 (end 0x0F) it matches the first.
    /// </summary>
    public bool IsConnecting(IObjectBase iObject1, ulong address2, ulong length2)
    {
      ulong currAddress         = iDatAddress.GetValue(iObject1);
      ulong currAddressEnd      = iDatAddressEnd.GetValue(iObject1);
      ulong cmpAddressEnd       = address2 + (0 < length2 ? length2 - 1 : 0);

      if      (currAddress   == cmpAddressEnd +1) return true;
      else if (address2      == currAddressEnd+1) return true;
      else                                     return false;   
    }

    public IResult MergeSegments(IObjectBase iObject1, IObjectBase iObject2, out MergeInfo object1, out MergeInfo object2)
    {
      ulong add2 = iDatAddress.GetValue(iObject2);
      ulong len2 = iDatLength.GetValue(iObject2);

      return MergeSegments(iObject1, add2, len2, out object1, out object2);
    }

    /// <summary>
    /// Adjacency is tested before overlap. A range equal to the first object's range falls into the
    /// first containment case, so the second source replaces it. Only the first object's Address
    /// and Length are written.
    /// </summary>
    public IResult MergeSegments(IObjectBase iObject1, ulong address2, ulong length2, out MergeInfo object1, out MergeInfo object2)
    {
      ulong currAdd = iDatAddress.GetValue(iObject1);
      ulong currLen = iDatLength.GetValue(iObject1);
      ulong currEnd = iDatAddressEnd.GetValue(iObject1);

      // Check for connecting Segments
      if (IsConnecting(iObject1, address2, length2))
      {
        // Merge connecting Segments
        if (currAdd <= address2)
        {
          object1 = new MergeInfo(0, 0, currLen);
          object2 = new MergeInfo(currLen, 0, length2);

          iDatLength.SetValue(iObject1, currLen + length2);

          return Result.Success;
        }
        else
        {
          // The second range leads, so the first object's data shifts right by length2 and its
          // start moves to address2.
          object1 = new MergeInfo(length2, 0, currLen);
          object2 = new MergeInfo(0, 0, length2);

          iDatLength.SetValue(iObject1, currLen + length2);
          iDatAddress.SetValue(iObject1, address2);

          return Result.Success;
        }
      }

      // Check for overlapping Segments
      if (IsOverlaping(iObject1, address2, length2))
      {
        // Does Source2 contain Source1
        if (currAdd >= address2 && (currAdd + currLen) <= (address2 + length2))
        {
          // Merge Segments and write over Source1 data
          object1 = new MergeInfo(0, 0, 0);
          object2 = new MergeInfo(0, 0, length2);

          // The first object is fully covered, so it contributes no data and takes over the second
          // range.
          iDatAddress.SetValue(iObject1, address2);
          iDatLength.SetValue(iObject1, length2);

          return Result.Success;
        }
        // Does Source1 contain Source2
        else if (address2 >= currAdd && (address2 + length2) <= (currAdd + currLen))
        {
          // Merge Segments and keep Source1 data
          object1 = new MergeInfo(0, 0, currLen);
          // The second source lands at its distance from the first object's start. Because
          // MergeData writes it last, its data replaces the covered part, and Address and Length
          // stay unchanged.
          object2 = new MergeInfo(address2 - currAdd, 0, length2);

          return Result.Success;
        }

        // Overlapping cases
        else if (currAdd >= address2)
        {
          // The second range starts first and ends inside the object. Example: address2 0x10,
          // length2 0x10, object at 0x18 with length 0x10 gives Overlap 8, layout (0x10, 8, 8),
          // and a new range starting at 0x10 with length 0x18.
          ulong Overlap = (address2 + length2) - currAdd;

          object1 = new MergeInfo(length2, Overlap, currLen - Overlap);
          object2 = new MergeInfo(0, 0, length2);


          iDatAddress.SetValue(iObject1, address2);
          iDatLength.SetValue(iObject1, (currLen - Overlap) + length2);

          return Result.Success;
        }
        else if (address2 >= currAdd)
        {
          // The object starts first, and its last Overlap elements give way to the second source.
          // Example: object at 0x10 with length 0x10, address2 0x18, length2 0x10 gives Overlap 8,
          // layouts (0,0,8) and (8,0,0x10), and a new length of 0x18.
          ulong Overlap = (currAdd + currLen) - address2;

          object1 = new MergeInfo(0, 0, currLen - Overlap);
          object2 = new MergeInfo(address2 - currAdd, 0, length2);

          iDatLength.SetValue(iObject1, address2 + length2 - currAdd);

          return Result.Success;
        }
      }

      // Reached when the ranges neither touch nor overlap; both layouts are empty and nothing is
      // written.
      object1 = new MergeInfo(0,0,0);
      object2 = new MergeInfo(0,0,0);

      // Should never reach this case if Container is set correctly
      return Result.Error;
    }

    /// <summary>
    /// The buffer size is the larger offset+length of the two layouts. Slots that neither layout
    /// covers keep the default value, and the second source is copied after the first so that it
    /// wins any shared slot.
    /// </summary>
    public IEnumerable<dataType> MergeData<dataType>(MergeInfo object1, IEnumerable<dataType> data1, MergeInfo object2, IEnumerable<dataType> data2)
    {
      ulong maxSize = object1.offset + object1.length > object2.offset + object2.length ? object1.offset + object1.length : object2.offset + object2.length;

      dataType[] Merger = new dataType[maxSize];

      dataType[] CurrentData = data1.ToArray<dataType>();
      dataType[] CmpData = data2.ToArray<dataType>();

      // This shortcut applies when the second layout starts right where a first layout at offset 0
      // ends. The sequences are concatenated, with data1 cut to object1.length if its count
      // differs, and all of data2 is used whatever object2.skipped and object2.length say. The
      // empty first layout of the containment case also lands here and yields data2.
      if (object1.offset == 0 && object1.length == object2.offset)
      {
        if (object1.length == (uint)data1.Count()) return data1.Concat(data2);
        else                                       return (data1.Take((int)object1.length)).Concat(data2);
      }

      for (int i = 0; i < (int)object1.length; i++) Merger[(int)object1.offset + i] = CurrentData[(int)object1.skipped + i];
      for (int i = 0; i < (int)object2.length; i++) Merger[(int)object2.offset + i] = CmpData[(int)object2.skipped + i];

      return Merger;
    }


    /// <summary>
    /// offset is the start in the merged sequence, skipped the number of leading source elements
    /// left out, and length the number of elements copied.
    /// </summary>
    public struct MergeInfo
    {
      public ulong offset;
      public ulong skipped;
      public ulong length;

      public MergeInfo(ulong offset, ulong skipped, ulong length)
      {
        this.offset = offset;
        this.skipped = skipped;
        this.length = length;
      }
    }

    /// <summary>
    /// The out sequences are bound to the lists before they are filled, so on success or failure
    /// they show what the lists hold when the method returns.
    /// </summary>
    public static IResult UpdateSegments(
      Container Handle, 
      out IEnumerable<IObjectBase> iEnSegments, 
      out IEnumerable<IObjectBase> iEnInvalidSegments,
      Container flags)
    {
      List<IObjectBase> EmptyList = new List<IObjectBase>();
      List<IObjectBase> SegmentsTop = new List<IObjectBase>();
      List<IObjectBase> SegmentsInvalid = new List<IObjectBase>();

      iEnSegments = SegmentsTop;
      iEnInvalidSegments = SegmentsInvalid;

      Access Access = Handle.Get<Access>();
      IRelationAccessor iRelAccess = Handle.Get<IRelationAccessor>("torneTec_EIF_Segment");

      var dummy = Handle.Get<IDataAccessor<ulong>>("Address") ?? Access.DataAspect.GetDataAccessor<ulong>("Address");
      dummy = Handle.Get<IDataAccessor<ulong>>("AddressEnd") ?? Access.DataAspect.GetDataAccessor<ulong>("AddressEnd");

      IRelationAccessor Segmentable = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable",
        Handle,
        iRelAccess,
        0,
        torneTec.EIF.Dataobject.Definitions.Segment.Flags.CHILDREN | torneTec.EIF.Dataobject.Definitions.Segment.Flags.RECURSIVE);

      Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable",
        Handle,
        iRelAccess,
        torneTec.EIF.Dataobject.Definitions.Segment.Flags.CALCULATE_END | torneTec.EIF.Dataobject.Definitions.Segment.Flags.RESET_END_IF_DOWNRANGE_VALID,
        0);

      Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable",
        Handle,
        iRelAccess,
        torneTec.EIF.Dataobject.Definitions.Segment.Flags.PROPAGATE_END,
        0);

      // The clone carries the Segmentable accessor under its relation name for the accessor built
      // below, and the caller's handle is not altered.
      Container CloneHandle = Handle.Clone();
      CloneHandle.Add("torneTec_EIF_Segmentable", typeof(IRelationAccessor), Segmentable);
      
      // This Accessor solves the issue about adding segments to the model
      IRelationAccessor rSegment = Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", CloneHandle,
        new Func<IObjectBase, IObjectBase, IEnumerable<IObjectBase>>((IObjectBase Source1, IObjectBase Source2) => { SegmentsInvalid.Add(Source1); SegmentsInvalid.Add(Source2); return EmptyList; }),
        flags
      );

      // The callback passed above adds both objects of every pair it receives and returns no
      // children. An object in several pairs is therefore added once per pair.
      SegmentsTop.AddRange(rSegment.TopNodes);

      // Any recorded object makes the result a failure, yet iEnSegments still holds the top nodes
      // collected above.
      if (0 < SegmentsInvalid.Count)
      {
        return new Result(false, "Conflict in adding segments");
      }

      return Result.Success;
    }
  }
}
