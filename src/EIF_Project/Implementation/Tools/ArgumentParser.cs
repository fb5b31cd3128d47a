/*
 * Returns the index of the first schema whose length equals the argument count and whose types
 * each accept the argument at the same position, or -1. For example, {"a", 5} against {[int],
 * [string, int]} gives 1. A null argument never matches.
 */
using System;
using System.Collections;
using System.Linq;

namespace torneTec.EIF.Tools
{
	public static class ArgumentParser
	{
		public static int CheckArgumentSchema(IList args, Type[][] schemas)
		{
			for (int i = 0; i < schemas.Length; i++)
			{
				if (schemas[i].Length == args.Count && schemas[i].Select((type, j) => type.IsInstanceOfType(args[j])).All(match => match))
					return i;
			}
			return -1;
		}
	}
}
