using System.Linq;
using TorneTec.Hbc.Data;
using Symbol = torneTec.EIF.Dataobject.Definitions.Symbol;
using Xunit;

namespace Datahandler.Application.Tests
{
	public class GeneratorTests : Kernel
	{
		[Fact]
		public void TagGeneratorMakesTagsAndLinksNestedTagBelowItsParent()
		{
			IGenerator<IObjectBase> tags = Generator("torneTec_EIF_Datahandler_Tag");
			Assert.Equal(new[] { "7", "7" }, tags.GenerateMultiple(2, new object[] { "Rev", "7", handle }).Select(t => Value<string>(t, "Value")));

			IObjectBase board = tags.Generate(Xml("<Tag><Name>Board</Name><Value>A</Value><Tag><Name>Cpu</Name><Value>B</Value></Tag></Tag>"));
			Assert.Equal("A", Value<string>(board, "Value"));
			IObjectBase cpu = Assert.Single(Relation("torneTec_EIF_Datahandler_Tag").Children(board));
			Assert.Equal("Cpu", Value<string>(cpu, "Name"));
		}

		[Fact]
		public void OccurrenceGeneratorPlacesOccurrenceAtItsSymbolWithChildrenBelow()
		{
			Generator("torneTec_EIF_Datahandler_Symbol").Generate("init", "0x200", "4", Symbol.Flags.Function);
			handle.Add("torneTec_EIF_Datahandler_Symbol", typeof(IRelationAccessor), Relation("torneTec_EIF_Datahandler_Symbol"));
			IGenerator<IObjectBase> occurrences = Generator("torneTec_EIF_Datahandler_SWModule_Occurrence");

			IObjectBase occurrence = occurrences.Generate(Xml("<Occurrence><Name>init</Name><Type>F</Type><Flags>None</Flags>"
				+ "<Children><Name>init</Name><Type>F</Type><Flags>None</Flags></Children></Occurrence>"));
			Assert.Equal(0x200ul, Value<ulong>(occurrence, "Address"));
			Assert.Equal(0x200ul, Value<ulong>(Assert.Single(Relation("torneTec_EIF_Datahandler_SWModule_Occurrence").Children(occurrence)), "Address"));
			Assert.Null(occurrences.Generate(Xml("<Occurrence><Name>exit</Name><Type>F</Type><Flags>None</Flags></Occurrence>")));
		}
	}
}
