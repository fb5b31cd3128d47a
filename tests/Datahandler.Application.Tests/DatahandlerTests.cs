using TorneTec.Hbc.Data;
using Xunit;
using MemoryFlags = torneTec.EIF.Dataobject.Definitions.Memory.Flags;
using MemoryHandler = torneTec.EIF.Datahandler.Application.Generator.Memory;

namespace Datahandler.Application.Tests
{
	public class DatahandlerTests : Kernel
	{
		private MemoryHandler Memory()
		{
			MemoryHandler memory = new MemoryHandler(null);
			Assert.True(memory.ObjectBaseSet(handle, new Container("Flags", "test flags")));
			return memory;
		}

		private static Container Flags(MemoryFlags flags)
		{
			return new Container("Flags", "test flags").Add(flags);
		}

		[Fact]
		public void MemoryOverwritesOverlappedBlockOnlyWithErase()
		{
			MemoryHandler memory = Memory();
			memory.Add(0x102, new byte[] { 1, 2, 3, 4 }, Flags(MemoryFlags.none));
			Assert.False(memory.Add(0x103, new byte[] { 9 }, Flags(MemoryFlags.none)).Get<bool>("Success"));
			Assert.True(memory.Add(0x100, new byte[] { 7, 7, 7, 7 }, Flags(MemoryFlags.Erase)).Get<bool>("Success"));
			memory.Add(0x200, new byte[] { 1, 2, 3, 4 }, Flags(MemoryFlags.none));
			Assert.True(memory.Add(0x202, new byte[] { 7, 7, 8, 9 }, Flags(MemoryFlags.Erase)).Get<bool>("Success"));

			byte[] content = new byte[6];
			uint length = 0;
			Assert.True(memory.GetContent(0x100, Flags(MemoryFlags.none), ref content, ref length));
			Assert.Equal(new byte[] { 7, 7, 7, 7, 3, 4 }, content);
			ushort tail = 0;
			Assert.True(memory.GetContent(0x204, Flags(MemoryFlags.none), ref tail));
			Assert.Equal(0x0809, tail);
		}
	}
}
