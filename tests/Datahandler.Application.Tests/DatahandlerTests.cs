/*
 * Exercises the memory, segment and symbol data handlers against the shared handle. Each handler
 * is built with a parent object, null for top level, and bound to the handle through
 * ObjectBaseSet, which each test asserts returns true. It is then fed byte blocks, XML elements or
 * plain text values. Add results are read back through Get<bool>("Success") and
 * Get<IObjectBase>(), and stored objects through the Value and Relation calls.
 */
using TorneTec.Hbc.Data;
using Xunit;
using torneTec.EIF.Datahandler.Application.Generator;
using MemoryFlags = torneTec.EIF.Dataobject.Definitions.Memory.Flags;
using MemoryHandler = torneTec.EIF.Datahandler.Application.Generator.Memory;
using SegmentFlags = torneTec.EIF.Dataobject.Definitions.Segment.Flags;
using SymbolFlags = torneTec.EIF.Dataobject.Definitions.Symbol.Flags;

namespace Datahandler.Application.Tests
{
	public class DatahandlerTests : Kernel
	{
		/// <summary>
		/// Builds a top-level memory handler and binds it to the handle. The test stops here if
		/// ObjectBaseSet returns false, so every memory test starts from a bound handler.
		/// </summary>
		private MemoryHandler Memory()
		{
			MemoryHandler memory = new MemoryHandler(null);
			Assert.True(memory.ObjectBaseSet(handle, Flags()));
			return memory;
		}

		[Fact]
		public void MemoryOverwritesOverlappedBlockOnlyWithErase()
		{
			// The first block covers 0x102..0x105. A one-byte block at 0x103 lands inside it and
			// is expected to be refused without Erase. The four bytes at 0x100..0x103 added with
			// Erase are accepted and cover 0x102 and 0x103.
			MemoryHandler memory = Memory();
			memory.Add(0x102, new byte[] { 1, 2, 3, 4 }, Flags(MemoryFlags.none));
			Assert.False(memory.Add(0x103, new byte[] { 9 }, Flags(MemoryFlags.none)).Get<bool>("Success"));
			Assert.True(memory.Add(0x100, new byte[] { 7, 7, 7, 7 }, Flags(MemoryFlags.Erase)).Get<bool>("Success"));
			memory.Add(0x200, new byte[] { 1, 2, 3, 4 }, Flags(MemoryFlags.none));
			Assert.True(memory.Add(0x202, new byte[] { 7, 7, 8, 9 }, Flags(MemoryFlags.Erase)).Get<bool>("Success"));

			// Reading six bytes from 0x100 expects 7,7,7,7 from the erase block, then 3,4 at 0x104
			// and 0x105, which the older block still holds outside the overlap.
			byte[] content = new byte[6];
			uint length = 0;
			Assert.True(memory.GetContent(0x100, Flags(MemoryFlags.none), ref content, ref length));
			Assert.Equal(new byte[] { 7, 7, 7, 7, 3, 4 }, content);
			// The erase block 0x202..0x205 overlaps the tail of 1,2,3,4. The two bytes at 0x204
			// are 8 then 9 and read as 0x0809, so without CrossEndian the lower address gives the
			// high byte.
			ushort tail = 0;
			Assert.True(memory.GetContent(0x204, Flags(MemoryFlags.none), ref tail));
			Assert.Equal(0x0809, tail);
		}

		[Fact]
		public void MemoryContentReadsCrossEndianFilteredAndOnlyWhereEnoughBytesRemain()
		{
			MemoryHandler memory = Memory();
			memory.Add(0x100, new byte[] { 1, 2, 3, 4 }, Flags(MemoryFlags.none));
			uint word = 0;
			// With CrossEndian the bytes 1,2,3,4 read as 0x04030201, the byte at the lowest
			// address becoming the lowest, the reverse of the plain read above.
			Assert.True(memory.GetContent(0x100, Flags(MemoryFlags.CrossEndian), ref word));
			Assert.Equal(0x04030201u, word);
			// A Filter of Erase is expected to fail on this block, which was added with no flags.
			// A four-byte read at 0x102 fails too, as only 0x102 and 0x103 remain before the block
			// ends.
			Assert.False(memory.GetContent(0x100, Flags().Add("Filter", MemoryFlags.Erase), ref word));
			Assert.False(memory.GetContent(0x102, Flags(), ref word));
			// One byte still fits at 0x103, the block's last address, and reads 4; 0x104 lies past
			// the block.
			byte last = 0;
			Assert.True(memory.GetContent(0x103, Flags(), ref last));
			Assert.Equal(4, last);
			Assert.False(memory.GetContent(0x104, Flags(), ref last));
		}

		[Fact]
		public void SegmentDatahandlerAddsSegmentsWithTheirFlags()
		{
			Segment segments = new Segment(null);
			Assert.True(segments.ObjectBaseSet(handle, Flags()));
			// The Flags element lists each flag element the test uses, and the assertions expect
			// the stored combination 0x3FFF and ContentAddress parsed from hex 0x100.
			IObjectBase flash = segments.Add(Xml("<Segment><Name>FLASH</Name><Address>0x8000</Address><Length>0x100</Length><Flags><Code/><Data/><Parameter/><Free/>"
				+ "<Reserved/><RAM/><Flash><EraseByte>0</EraseByte></Flash><Relocateable/><GOT/><U32/><LittleEndian/><BigEndian/><Overwrite/></Flags>"
				+ "<Priority>0x2</Priority><ContentAddress>0x100</ContentAddress></Segment>"), Flags()).Get<IObjectBase>();
			Assert.Equal((SegmentFlags)0x3FFF, Value<SegmentFlags>(flash, "Flags"));
			Assert.Equal(0x100ul, Value<ulong>(flash, "ContentAddress"));
			string erased = "<Segment><Name>ROM</Name><Address>0x9000</Address><Length>0x10</Length><Flags><Flash/></Flags></Segment>";
			Assert.Equal(SegmentFlags.Flash, Value<SegmentFlags>(segments.Add(Xml(erased), Flags()).Get<IObjectBase>(), "Flags"));
			// The same ROM element, which carries Flash, is expected to be refused once the flags
			// name Flash under Exclude.
			Assert.False(segments.Add(Xml(erased), Flags().Add("Exclude", SegmentFlags.Flash)).Get<bool>("Success"));

			// A handler built with flash as its parent adds CODE from text values. The segment
			// relation then lists CODE as the only child of flash, so new segments land under the
			// constructor's parent.
			Segment children = new Segment(flash);
			Assert.True(children.ObjectBaseSet(handle, Flags()));
			IObjectBase code = children.Add("CODE", "0x8000", "0x10", Flags(SegmentFlags.Code), 0, null).Get<IObjectBase>();
			Assert.Same(code, Assert.Single(Relation("torneTec_EIF_Datahandler_Segment").Children(flash)));
		}

		[Fact]
		public void SymbolDatahandlerAddsSymbolsWithTheirFlags()
		{
			Symbol symbols = new Symbol(null);
			Assert.True(symbols.ObjectBaseSet(handle, Flags()));
			// Flags may come from a comma-separated Flags attribute. main has no Length, so
			// DataAccessor, with no stored AddressEnd, computes Address + max(Length, 1) - 1 =
			// 0x8000 + 1 - 1 = 0x8000.
			IObjectBase main = symbols.Add(Xml("<Symbol Flags='Function, EntryPoint'><Name>main</Name><Address>0x8000</Address></Symbol>"), Flags()).Get<IObjectBase>();
			Assert.Equal(SymbolFlags.Function | SymbolFlags.EntryPoint, Value<SymbolFlags>(main, "Flags"));
			Assert.Equal(0x8000ul, Value<ulong>(main, "AddressEnd"));
			IObjectBase plain = symbols.Add(Xml("<Symbol><Name>data</Name><Address>0x100</Address><Length>8</Length></Symbol>"), Flags()).Get<IObjectBase>();
			Assert.Equal((SymbolFlags)0, Value<SymbolFlags>(plain, "Flags"));
			// Top nodes keep insertion order main, plain, counter, as Forest appends each new top
			// node at the end. counter's AddressEnd is 0x200 + 4 - 1 = 0x203.
			IObjectBase counter = symbols.Add("counter", "0x200", "4", Flags(SymbolFlags.Variable)).Get<IObjectBase>();
			Assert.Equal(new[] { main, plain, counter }, Relation("torneTec_EIF_Datahandler_Symbol").TopNodes);
			Assert.Equal(0x203ul, Value<ulong>(counter, "AddressEnd"));
		}
	}
}
