using TorneTec.Hbc.Data;
using Xunit;
using Segment = torneTec.EIF.Dataobject.Definitions.Segment;

namespace Datahandler.Application.Tests
{
	public class RelationTests : Kernel
	{
		private IResult[] AddModule(Segment.Flags applicationFlags, string moduleAddress, Segment.Flags moduleFlags)
		{
			IObjectBase application = Generator("torneTec_EIF_Application").Generate("App");
			IObjectBase module = Generator("torneTec_EIF_SWModule").Generate("Mod", "1.0", "Base", "pkg");
			IGenerator<IObjectBase> segment = Generator("torneTec_EIF_Segment");
			IRelationAccessor segments = Relation("torneTec_EIF_Datahandler_Segment");
			segments.Add(new[] { segment.Generate("ROM", "0x1000", "0x1000", applicationFlags) }, application);
			segments.Add(new[] { segment.Generate("CODE", moduleAddress, "0x100", moduleFlags) }, module);

			IRelationAccessor modules = access.DataAspect.GetRelationAccessor("torneTec_EIF_Datahandler_SWModule2Application", handle, new Container("Flags", "test flags"));
			return new[] { modules.CanAdd(new[] { module }, application, null), modules.Add(new[] { module }, application, null) };
		}

		[Fact]
		public void SWModule2ApplicationChecksModuleSegmentsAgainstApplicationSegments()
		{
			Segment.Flags destination = Segment.Flags.Destination | Segment.Flags.Aligned | Segment.Flags.Word;
			Segment.Flags source = Segment.Flags.Source | Segment.Flags.Aligned | Segment.Flags.Word;

			IResult[] conflict = AddModule(Segment.Flags.Code, "0x1100", Segment.Flags.Code);
			Assert.Equal("SW Module conflicts with static segments", conflict[0].Message);
			Assert.Equal(conflict[0].Message, conflict[1].Message);
			Assert.Equal("Not able to allocate required code ROM", AddModule(destination, "0x3000", source)[0].Message);
			IResult[] fits = AddModule(destination, "0x1100", source);
			Assert.True(fits[0].Valid);
			Assert.False(fits[1].Valid);
		}
	}
}
