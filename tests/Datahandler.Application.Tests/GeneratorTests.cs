/*
 * Drives the application generators, fetched by name through Generator, with Generate and
 * GenerateMultiple. It checks the attributes of what they return and the children and top nodes
 * they leave in the named relations. Several tests first create objects with the base generators
 * named torneTec_EIF_Symbol, torneTec_EIF_Segment or torneTec_EIF_Memory. They then run an
 * application generator over them, so the expected values follow from how touching or overlapping
 * address ranges are joined and looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using TorneTec.Hbc.Data;
using Xunit;
using MemoryFlags = torneTec.EIF.Dataobject.Definitions.Memory.Flags;
using OccurrenceFlags = torneTec.EIF.Dataobject.Definitions.SWModule.Occurrence.Flags;
using SegmentFlags = torneTec.EIF.Dataobject.Definitions.Segment.Flags;
using Symbol = torneTec.EIF.Dataobject.Definitions.Symbol;

namespace Datahandler.Application.Tests
{
	public class GeneratorTests : Kernel
	{
		[Fact]
		public void TagGeneratorMakesTagsAndLinksNestedTagBelowItsParent()
		{
			// Two tags made from the same values ("Rev", "7", handle) are both expected to carry
			// Value 7.
			IGenerator<IObjectBase> tags = Generator("torneTec_EIF_Datahandler_Tag");
			Assert.Equal(new[] { "7", "7" }, tags.GenerateMultiple(2, new object[] { "Rev", "7", handle }).Select(t => Value<string>(t, "Value")));

			// The nested Tag element is expected as the only child of Board in the tag relation,
			// while Board keeps its own Value A.
			IObjectBase board = tags.Generate(Xml("<Tag><Name>Board</Name><Value>A</Value><Tag><Name>Cpu</Name><Value>B</Value></Tag></Tag>"));
			Assert.Equal("A", Value<string>(board, "Value"));
			IObjectBase cpu = Assert.Single(Relation("torneTec_EIF_Datahandler_Tag").Children(board));
			Assert.Equal("Cpu", Value<string>(cpu, "Name"));
		}

		[Fact]
		public void OccurrenceGeneratorPlacesOccurrenceAtItsSymbolWithChildrenBelow()
		{
			// Creates the symbol init covering 0x200..0x203. The symbol relation is stored in the
			// handle under its relation name before the occurrence generator is requested, and the
			// expectations below refer to that symbol.
			Generator("torneTec_EIF_Datahandler_Symbol").Generate("init", "0x200", "4", Symbol.Flags.Function);
			handle.Add("torneTec_EIF_Datahandler_Symbol", typeof(IRelationAccessor), Relation("torneTec_EIF_Datahandler_Symbol"));
			IGenerator<IObjectBase> occurrences = Generator("torneTec_EIF_Datahandler_SWModule_Occurrence");

			// An occurrence named init is expected at the symbol's address 0x200, and its Children
			// element yields one child at that address. An occurrence named exit, for which no
			// symbol exists, yields null.
			IObjectBase occurrence = occurrences.Generate(Xml("<Occurrence><Name>init</Name><Type>F</Type><Flags>None</Flags>"
				+ "<Children><Name>init</Name><Type>F</Type><Flags>None</Flags></Children></Occurrence>"));
			Assert.Equal(0x200ul, Value<ulong>(occurrence, "Address"));
			Assert.Equal(0x200ul, Value<ulong>(Assert.Single(Relation("torneTec_EIF_Datahandler_SWModule_Occurrence").Children(occurrence)), "Address"));
			Assert.Null(occurrences.Generate(Xml("<Occurrence><Name>exit</Name><Type>F</Type><Flags>None</Flags></Occurrence>")));
		}

		[Fact]
		public void OccurrenceGeneratorLinksSymbolsAtAddressUntilCacheIsClearedAndRefusesUnknownEntityGenerator()
		{
			IObjectBase init = Generator("torneTec_EIF_Datahandler_Symbol").Generate("init", "0x200", "4", Symbol.Flags.Function);
			handle.Add("torneTec_EIF_Datahandler_Symbol", typeof(IRelationAccessor), Relation("torneTec_EIF_Datahandler_Symbol"));
			IGenerator<IObjectBase> occurrences = Generator("torneTec_EIF_Datahandler_SWModule_Occurrence");

			// A lookup by address lists init in Symbols at 0x200, inside 0x200..0x203, and gives
			// no Symbols at 0x300, outside it.
			Assert.Equal(new[] { init }, Value<IEnumerable<IObjectBase>>(occurrences.Generate(0x200ul, Flags()), "Symbols"));
			Assert.Null(Value<IEnumerable<IObjectBase>>(occurrences.Generate(0x300ul, OccurrenceFlags.None), "Symbols"));
			// After this call with false, the lookup at 0x200 that found init before is expected
			// to find nothing.
			occurrences.Generate(false);
			Assert.Null(Value<IEnumerable<IObjectBase>>(occurrences.Generate(0x200ul, OccurrenceFlags.None), "Symbols"));
			// An EntityGenerator value that names no known generator is expected to throw
			// InvalidOperationException rather than yield null.
			Assert.Throws<InvalidOperationException>(() => occurrences.Generate(Xml("<Occurrence><Name>init</Name><EntityGenerator>none</EntityGenerator><Type>F</Type><Flags>None</Flags></Occurrence>")));
		}

		[Fact]
		public void SWModuleGeneratorReadsModulesAndRefusesOneWithoutVersion()
		{
			IGenerator<IObjectBase> modules = Generator("torneTec_EIF_Datahandler_SWModule");
			XmlElement project = Xml("<P><SWModule><Name>Boot</Name><Version>1.2</Version><BaseSystemName>Base</BaseSystemName></SWModule>"
				+ "<SWModule><Name>App</Name><BaseSystemName>Base</BaseSystemName></SWModule></P>");
			// One SWModule element plus the package text gives an object whose four attributes
			// come back as written. The App element lacks Version, and running over both elements
			// is expected to throw XmlException.
			IObjectBase boot = modules.Generate((XmlElement)project.FirstChild, "pkg");
			Assert.Equal(new[] { "Boot", "1.2", "Base", "pkg" }, new[] { "Name", "Version", "BaseSystemName", "Package" }.Select(a => Value<string>(boot, a)));
			Assert.Throws<XmlException>(() => modules.GenerateMultiple(1, new object[] { project.SelectNodes("SWModule"), "pkg" }));
		}

		[Fact]
		public void SWModuleActionsGeneratorMakesOneActionPerKey()
		{
			IGenerator<IObjectBase> actions = Generator("torneTec_EIF_Datahandler_SWModule_Actions");
			// A name and a command make one action. From XML the generator yields four actions in
			// a fixed order, with an empty Action for each key the element lacks and
			// ExportPostprocess fourth.
			Assert.Equal("run.cmd", Value<string>(actions.Generate("Export", "run.cmd", Flags()), "Action"));
			List<IObjectBase> fromXml = actions.GenerateMultiple(1, new object[] { Xml("<Actions><ExportPostprocess>pack.cmd</ExportPostprocess></Actions>") }).ToList();
			Assert.Equal(new[] { "", "", "", "pack.cmd" }, fromXml.Select(a => Value<string>(a, "Action")));
			Assert.Equal("ExportPostprocess", Value<string>(fromXml[3], "Name"));
		}

		[Fact]
		public void SegmentGeneratorMakesOneNamedSegmentPerRunOfTouchingSegments()
		{
			IGenerator<IObjectBase> segment = Generator("torneTec_EIF_Segment");
			// B covers 0x100..0x10F and A covers 0x110..0x11F. A starts at the byte after B ends,
			// so they form one run 0x100..0x11F of length 0x20, and C at 0x200 stands alone with
			// length 0x10. A is created before B yet the run starts at B, so runs follow address
			// order, and each takes the name ROM given below.
			segment.Generate("A", "0x110", "0x10", SegmentFlags.Code);
			segment.Generate("B", "0x100", "0x10", SegmentFlags.Code);
			segment.Generate("C", "0x200", "0x10", SegmentFlags.Data);

			List<IObjectBase> merged = Generator("torneTec_EIF_Datahandler_Segment").GenerateMultiple(1, new object[] { Relation("torneTec_EIF_Datahandler_Segment"), "ROM", SegmentFlags.Flash }).ToList();
			Assert.Equal(new[] { "ROM", "ROM" }, merged.Select(m => Value<string>(m, "Name")));
			Assert.Equal(new[] { 0x100ul, 0x200ul }, merged.Select(m => Value<ulong>(m, "Address")));
			Assert.Equal(new[] { 0x20ul, 0x10ul }, merged.Select(m => Value<ulong>(m, "Length")));
		}

		[Fact]
		public void MemoryGeneratorJoinsRunsAndPlacesXmlBlocksInTheirSegment()
		{
			IGenerator<IObjectBase> block = Generator("torneTec_EIF_Memory");
			// Blocks at 0x100 and 0x102 touch and join to 1,2,3,4, and 0x200 stands alone. Block
			// 0x301 lies inside 0x300..0x302 and its byte 9 replaces 7, giving 6,9,8, so the later
			// block wins where two overlap.
			block.Generate(0x100ul, new byte[] { 1, 2 }, MemoryFlags.none);
			block.Generate(0x102ul, new byte[] { 3, 4 }, MemoryFlags.none);
			block.Generate(0x200ul, new byte[] { 5 }, MemoryFlags.none);
			block.Generate(0x300ul, new byte[] { 6, 7, 8 }, MemoryFlags.none);
			block.Generate(0x301ul, new byte[] { 9 }, MemoryFlags.none);
			IGenerator<IObjectBase> memory = Generator("torneTec_EIF_Datahandler_Memory");
			List<IObjectBase> joined = memory.GenerateMultiple(1, new object[] { Relation("torneTec_EIF_Datahandler_Memory"), MemoryFlags.none }).ToList();
			Assert.Equal(new[] { new byte[] { 1, 2, 3, 4 }, new byte[] { 5 }, new byte[] { 6, 9, 8 } }, joined.Select(m => Value<IList<byte>>(m, "Content").ToArray()));

			// FLASH covers 0x8000..0x80FF. The XML block at 0x8000 is expected as its only child
			// in the memory relation, and the block at 0x9000 keeps the flags from its attribute.
			// The block at 0x8010, content 0A B, is expected to yield no block.
			IObjectBase flash = Generator("torneTec_EIF_Segment").Generate("FLASH", "0x8000", "0x100", SegmentFlags.Flash);
			IRelationAccessor segments = Relation("torneTec_EIF_Datahandler_Segment");
			XmlElement project = Xml("<P><Memory><Address>0x8000</Address><Content>0A 0B</Content></Memory>"
				+ "<Memory Flags='Erase, CrossEndian'><Address>0x9000</Address><Content>01</Content></Memory><Memory><Address>0x8010</Address><Content>0A B</Content></Memory></P>");
			List<IObjectBase> blocks = memory.GenerateMultiple(1, new object[] { segments, project.SelectNodes("Memory") }).ToList();
			Assert.Equal(new[] { 0x8000ul, 0x9000ul }, blocks.Select(m => Value<ulong>(m, "Address")));
			Assert.Equal(MemoryFlags.Erase | MemoryFlags.CrossEndian, Value<MemoryFlags>(blocks[1], "Flags"));
			Assert.Same(blocks[0], Assert.Single(Relation("torneTec_EIF_Datahandler_Memory").Children(flash)));
			// A Memory element without a Flags attribute is expected to get MemoryFlags.none.
			IObjectBase plain = memory.Generate(segments, Xml("<P><Memory><Address>0x9100</Address><Content>02</Content></Memory></P>").ChildNodes);
			Assert.Equal(MemoryFlags.none, Value<MemoryFlags>(plain, "Flags"));
		}

		[Fact]
		public void SymbolGeneratorHandsOnToTheKernelSymbolGenerator()
		{
			// AddressEnd is 0x8000 + 0x40 - 1 = 0x803F, and main is expected as the only top node
			// of the application symbol relation.
			IObjectBase main = Generator("torneTec_EIF_Datahandler_Symbol").Generate("main", "0x8000", "0x40", Symbol.Flags.EntryPoint);
			Assert.Equal(0x803Ful, Value<ulong>(main, "AddressEnd"));
			Assert.Same(main, Assert.Single(Relation("torneTec_EIF_Datahandler_Symbol").TopNodes));
		}
	}
}
