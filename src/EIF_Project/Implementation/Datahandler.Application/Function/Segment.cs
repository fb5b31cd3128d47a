/*
 * Wraps segment creation: the constructor resolves the Access objects and the
 * "torneTec_EIF_Segment" generator from the handle. Generate then builds a
 * "torneTec_EIF_Segmentable" relation over a source relation, with a factory that turns address
 * ranges into segments.
 */
using System;
using System.Collections.Generic;

using TorneTec.Hbc.Data;

using torneTec.EIF.Tools;


using torneTec.EIF.Dataobject.Definitions.Segment;

namespace torneTec.EIF.Datahandler.Application.Function
{
	public class Segment 
	{
		private Container Handle = null;
		private Access Access, BaseAccess;

		public readonly IDataAccessor<string> iDatName;
		public readonly IDataAccessor<ulong> iDatAddr;
		public readonly IGenerator<IObjectBase> iGenSegment;

		public Segment(Container Handle, Container Flags)
		{ 
			this.Handle = Handle;
			this.Access = Handle.Get<Access>();
			this.BaseAccess = Handle.Get<Access>("BaseAccess") ?? Handle.Get<Access>("DataKernel");
			
			iDatName = Access.DataAspect.GetDataAccessor<string>("Name");
			iDatAddr = Access.DataAspect.GetDataAccessor<ulong>("Address");
			iGenSegment = Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Segment");
		}

		public IEnumerable<IObjectBase> Generate(int n, IRelationAccessor iRelSegmentableSource, string Name, torneTec.EIF.Dataobject.Definitions.Segment.Flags Flags)
		{
			List<IObjectBase> iObsResult = new List<IObjectBase>();

			IRelationAccessor iRelSegmentable =
				Access.DataAspect.GetRelationAccessor("torneTec_EIF_Segmentable", Handle, iRelSegmentableSource, iRelSegmentableSource, new Func<ulong, ulong, List<IObjectBase>, IObjectBase>((AddressNew, AddressEndNew, Sources) =>
				{
					// The end address is inclusive, so start 0x1000 and end 0x1FFF give length
					// 0x1000; the start address is also passed again as the last argument.
					return this.iGenSegment.Generate<IObjectBase>(Name, AddressNew, AddressEndNew - AddressNew + 1, Flags, AddressNew);
				}), "First,ExtendConcatenating,ConcatenateInv,Regenerate");

			// Each pass adds the same TopNodes again, so n = 2 returns every top segment twice.
			for (int i = 0; i < n; i++)
			{
				iObsResult.AddRange(iRelSegmentable.TopNodes);
			}

			return iObsResult;
		}
	}
}
