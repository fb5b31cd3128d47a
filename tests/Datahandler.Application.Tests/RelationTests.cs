/*
 * Tests the application's relation accessors. Objects are built by named generators and linked
 * through relation accessors, all of them taken from the shared handle. The tests cover placing a
 * module's segments against an application's segments, Datahandler relations resolving to the
 * kernel relations and their inverses, and the overlap check in SegmentableInt.UpdateSegments.
 */
using System.Collections.Generic;
using System.Linq;
using TorneTec.Hbc.Data;
using Xunit;
using torneTec.EIF.Datahandler.Application.Function;
using Segment = torneTec.EIF.Dataobject.Definitions.Segment;

namespace Datahandler.Application.Tests
{
	public class RelationTests : Kernel
	{
		/// <summary>
		/// Gives a new application a ROM segment at 0x1000 of length 0x1000 and a new module a CODE
		/// segment of length 0x100 at moduleAddress. It then returns the CanAdd result and the Add
		/// result, in that order, for linking the module to the application.
		/// </summary>
		private IResult[] AddModule(Segment.Flags applicationFlags, string moduleAddress, Segment.Flags moduleFlags)
		{
			IObjectBase application = Generator("torneTec_EIF_Application").Generate("App");
			IObjectBase module = Generator("torneTec_EIF_SWModule").Generate("Mod", "1.0", "Base", "pkg");
			IGenerator<IObjectBase> segment = Generator("torneTec_EIF_Segment");
			IRelationAccessor segments = Relation("torneTec_EIF_Datahandler_Segment");
			segments.Add(new[] { segment.Generate("ROM", "0x1000", "0x1000", applicationFlags) }, application);
			segments.Add(new[] { segment.Generate("CODE", moduleAddress, "0x100", moduleFlags) }, module);

			IRelationAccessor modules = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule2Application", handle, Flags());
			return new[] { modules.CanAdd(new[] { module }, application, null), modules.Add(new[] { module }, application, null) };
		}

		[Fact]
		public void SWModule2ApplicationChecksModuleSegmentsAgainstApplicationSegments()
		{
			Segment.Flags destination = Segment.Flags.Destination | Segment.Flags.Aligned | Segment.Flags.Word;
			Segment.Flags source = Segment.Flags.Source | Segment.Flags.Aligned | Segment.Flags.Word;

			// The module's 0x1100–0x11FF lies inside the application's 0x1000–0x1FFF. With Code
			// flags on both segments, CanAdd and Add give the same conflict message.
			IResult[] conflict = AddModule(Segment.Flags.Code, "0x1100", Segment.Flags.Code);
			Assert.Equal("SW Module conflicts with static segments", conflict[0].Message);
			Assert.Equal(conflict[0].Message, conflict[1].Message);
			// With destination and source flags, a module at 0x3000 lies outside 0x1000–0x1FFF, so
			// no code ROM can be found for it.
			Assert.Equal("Not able to allocate required code ROM", AddModule(destination, "0x3000", source)[0].Message);
			// The same flags at 0x1100 pass CanAdd, yet the Add call is expected to report
			// invalid.
			IResult[] fits = AddModule(destination, "0x1100", source);
			Assert.True(fits[0].Valid);
			Assert.False(fits[1].Valid);
			IRelationAccessor modules = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule2Application", handle, Flags());
			// Removing an empty list succeeds, but removing every top node is rejected.
			Assert.True(modules.Remove(new IObjectBase[0], null).Valid);
			Assert.False(modules.Remove(modules.TopNodes.ToList(), null).Valid);
		}

		[Fact]
		public void DatahandlerRelationsReachTheKernelRelations()
		{
			// Each Datahandler relation must resolve to the very same accessor instance as the
			// kernel relation of that kind.
			foreach (string kind in new[] { "Application", "Memory", "Tag", "Segment", "Symbol", "SWModule", "SWModule_Occurrence", "SWModule_Parameter", "SWModule_Actions" })
				Assert.Same(access.DataAspect.GetRelationAccessor("torneTec_EIF_" + kind, handle), Relation("torneTec_EIF_Datahandler_" + kind));
			IObjectBase parent = Generator("torneTec_EIF_Tag").Generate("Board", "A"), child = Generator("torneTec_EIF_Tag").Generate("Cpu", "B");
			Relation("torneTec_EIF_Datahandler_Tag").Add(new[] { child }, parent);
			// Linking the child under the parent through the Tag relation makes the parent the
			// only child of the child in the inverse relation.
			Assert.Same(parent, Assert.Single(Relation("torneTec_EIF_Datahandler_TagInverse").Children(child)));
			foreach (string kind in new[] { "Application", "Memory", "Segment", "Symbol", "SWModule", "SWModule_Occurrence", "SWModule_Parameter" })
				Assert.NotNull(Relation("torneTec_EIF_Datahandler_" + kind + "Inverse"));
		}

		[Fact]
		public void UpdateSegmentsReportsOverlappingSegmentsAsInvalid()
		{
			IGenerator<IObjectBase> segment = Generator("torneTec_EIF_Segment");
			IObjectBase low = segment.Generate("LOW", "0x100", "0x10", Segment.Flags.Code), high = segment.Generate("HIGH", "0x110", "0x10", Segment.Flags.Code);
			// Stores the Datahandler segment accessor in the handle under the kernel segment name,
			// typed as IRelationAccessor, before UpdateSegments receives that handle.
			handle.Add("torneTec_EIF_Segment", typeof(IRelationAccessor), Relation("torneTec_EIF_Datahandler_Segment"));
			IEnumerable<IObjectBase> valid, invalid;
			// LOW covers 0x100–0x10F and HIGH covers 0x110–0x11F. They touch but do not overlap,
			// so both come back valid.
			Assert.Same(TorneTec.Hbc.Data.Helpers.Misc.Result.Success, SegmentableInt.UpdateSegments(handle, out valid, out invalid, Flags()));
			Assert.Equal(new[] { low, high }, valid);

			// MID covers 0x108–0x117 and overlaps both segments.
			IObjectBase middle = segment.Generate("MID", "0x108", "0x10", Segment.Flags.Data);
			Assert.Equal("Conflict in adding segments", SegmentableInt.UpdateSegments(handle, out valid, out invalid, Flags()).Message);
			Assert.Empty(valid);
			// Every segment turns invalid, and each overlap is listed as a pair: low with middle,
			// then high with middle.
			Assert.Equal(new[] { low, middle, high, middle }, invalid);
		}
	}
}
