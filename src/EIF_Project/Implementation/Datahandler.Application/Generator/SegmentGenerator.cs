/*
 * Generator that hands segment creation to Function.Segment. An IRelationAccessor, name and Flags
 * argument list builds segments over that relation. Any other list goes straight to the underlying
 * "torneTec_EIF_Segment" generator.
 */
using System;
using System.Collections.Generic;

using System.Collections;

using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;

using torneTec.EIF.Action;
using torneTec.EIF.Tools;
using torneTec.EIF.Datahandler.Application.Function;
using torneTec.EIF.Dataobject.Definitions.Segment;

namespace torneTec.EIF.Datahandler.Application.Generator
{
	public class SegmentGenerator : GeneratorBase<IObjectBase>
	{
		private Function.Segment SegmentTool = null;

		private Type[][] ArgumentSchemas = new Type[][] { 
			new Type[] { typeof(IRelationAccessor), typeof(string), typeof(Flags) } };

		public SegmentGenerator(IList args)
		{
			// args[0] is the handle and args[1] the flags container, used once to build the
			// segment tool.
			InitAccessors((Container)args[0], (Container)args[1]);
		}


		private void InitAccessors(Container Handle, Container Flags)
		{
			this.SegmentTool = new Function.Segment( Handle, Flags );
		}

		public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
		{
			int match = ArgumentParser.CheckArgumentSchema(args, ArgumentSchemas);

			// 0 means the single schema row matched.
			if (0 == match)
				return SegmentTool.Generate(n, (IRelationAccessor)args[0], (string)args[1], (Flags)args[2] );

			return SegmentTool.iGenSegment.GenerateMultiple1(n, args);
		}


		public override string ToString()
		{
			return "torneTec_EIF_Datahandler_Segment";
		}
	}
}
