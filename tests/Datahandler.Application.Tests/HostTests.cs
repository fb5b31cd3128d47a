/*
 * Runs the host program on a project.xml beside the test binaries, captures everything it writes
 * to the console and checks that the output holds one expected line for each kind of project
 * object.
 */
using System;
using System.IO;
using Xunit;

namespace Datahandler.Application.Tests
{
	public class HostTests
	{
		[Fact]
		public void HostPrintsEveryKindOfObjectOfTheProject()
		{
			StringWriter output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try
			{
				Host.Program.Main(new[] { Path.Combine(AppContext.BaseDirectory, "project.xml") });
			}
			finally
			{
				// Restores the real console even if Main throws, so later tests don't write into
				// this buffer.
				Console.SetOut(console);
			}
			foreach (string line in new[] { "Name=FLASH Address=0x8000 Length=0x1000 Flags=Code, Flash, Write", "    Address=0x8000 Content=[DE AD BE EF]",
				"Address=0x30000000 Content=[01 02] Flags=0x1", "Name=counter Address=0x20000010 Length=4 Flags=Variable", "    Name=Revision Value=C",
				"Package=project", "Name=SystemInitialization Action=init.cmd", "Address=0x8000 Flags=None" })
				Assert.Contains(line, output.ToString());
		}
	}
}
