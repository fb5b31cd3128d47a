/*
 * Declares the contracts shared by data handlers. iDatahandler is the setup call. The memory,
 * segment, symbol and software-module occurrence areas each get a bit-flag enum. Memory, segment
 * and symbol also get an interface whose Add methods return a Container.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TorneTec.Hbc.Data;

namespace torneTec.EIF.Dataobject.Definitions
{
	public interface iDatahandler
	{
		bool ObjectBaseSet(Container handle, Container flags);
	}
}

namespace torneTec.EIF.Dataobject.Definitions.Memory
{
	/// <summary>
	/// Values combine bitwise: Erase|CrossEndian is 3, and none is 0.
	/// </summary>
	[FlagsAttribute]
	public enum Flags : uint { none = 0, Erase = 1, CrossEndian = 2 }

	public interface IMemory
	{
		Container Add(UInt64 address, IEnumerable<Byte> content, Container flags);
		/// <summary>
		/// The overloads differ only in the width of the value read at address, and each reports
		/// success through its bool result.
		/// </summary>
		bool GetContent(UInt64 address, Container flags, ref Byte[] content, ref UInt32 length);
		bool GetContent(UInt64 address, Container flags, ref UInt64 content);
		bool GetContent(UInt64 address, Container flags, ref UInt32 content);
		bool GetContent(UInt64 address, Container flags, ref UInt16 content);
		bool GetContent(UInt64 address, Container flags, ref Byte content);
	}
}

namespace torneTec.EIF.Dataobject.Definitions.Segment
{
	/// <summary>
	/// Each member is its own bit, from 0 to 24, so Code|Flash is 1+64 = 65. The upper-case members
	/// use bits 20 to 24. There is no zero member, so an empty set prints as "0".
	/// </summary>
	[FlagsAttribute]
	public enum Flags : uint
	{
		Code = 1 << 0, Data = 1 << 1, Parameter = 1 << 2, Free = 1 << 3, Reserved = 1 << 4, Ram = 1 << 5,
		Flash = 1 << 6, Write = 1 << 7, Relocateable = 1 << 8, Relative = 1 << 9, U32 = 1 << 10,
		LittleEndian = 1 << 11, BigEndian = 1 << 12, Overwrite = 1 << 13, Destination = 1 << 14, Source = 1 << 15,
		Aligned = 1 << 16, SingleByteAligned = 1 << 17, Word = 1 << 18, Halfword = 1 << 19,
		CHILDREN = 1 << 20, RECURSIVE = 1 << 21, CALCULATE_END = 1 << 22, RESET_END_IF_DOWNRANGE_VALID = 1 << 23, PROPAGATE_END = 1 << 24
	}

	public interface ISegment
	{
		Container Add(XmlNode xNode, Container flags);
		Container Add(string name, string address, string length, Container flags, int priority, string contentAddress);
	}
}

namespace torneTec.EIF.Dataobject.Definitions.Symbol
{
	/// <summary>
	/// Each member is its own bit, from 0 to 11. There is no zero member.
	/// </summary>
	[FlagsAttribute]
	public enum Flags : uint
	{
		Variable = 1 << 0, Function = 1 << 1, ToplevelFunction = 1 << 2, EntryPoint = 1 << 3, Hidden = 1 << 4, Moveable = 1 << 5,
		LittleEndian = 1 << 6, BigEndian = 1 << 7, ModuleInformation = 1 << 8, ModuleParameter = 1 << 9, Mandatory = 1 << 10, Optional = 1 << 11
	}

	public interface ISymbol
	{
		Container Add(XmlNode xNode, Container flags);
		Container Add(string name, string value, string length, Container flags);
	}
}

namespace torneTec.EIF.Dataobject.Definitions.SWModule.Occurrence
{
	[FlagsAttribute]
	public enum Flags : uint { None = 0 }
}
