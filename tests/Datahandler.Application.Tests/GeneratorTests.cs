using System.Linq;
using TorneTec.Hbc.Data;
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
	}
}
