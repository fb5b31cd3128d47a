/*
 * Generator that chooses its path by the shape of its arguments, building actions through
 * SWModuleActions with the handle and flags cloned at construction. A name, action string and
 * container produce n single actions, while an XmlNodeList or one XmlElement produce actions from
 * XML. Any other argument list is forwarded to the generator found under
 * "torneTec_EIF_SWModule_Actions".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections;
using System.Xml;

using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;

using torneTec.EIF.Action;
using torneTec.EIF.Tools;

using torneTec.EIF.Datahandler.Application.Function;

namespace torneTec.EIF.Datahandler.Application.Generator
{
	public class SWModuleActionsGenerator : GeneratorBase<IObjectBase>
	{

		private Container Handle;
		private Container Flags;

		static Type[][] Usages = new Type[][] {
			new Type[] { typeof(string), typeof(string), typeof(Container) },					// single action
			new Type[] { typeof(XmlNodeList) },													// actions from XmlNodeList
			new Type[] { typeof(XmlElement) }													// actions from single XmlNode
		};


		public SWModuleActionsGenerator(IList args)
		{
			// args[0] is the handle and args[1] the flags container, and both are stored as
			// clones.
			Handle = ((Container)args[0]).Clone();
			Flags = ((Container)args[1]).Clone();
		}

		public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
		{
			// The match is the index of the matching row in Usages, and any other value falls to
			// the default branch.
			int match = ArgumentParser.CheckArgumentSchema(args, Usages);
			switch (match)
			{
				case 0:
					return SWModuleActions.Generate(Handle, n, (String)args[0], (String)args[1], (Container)args[2]);
				case 1:
					return SWModuleActions.Generate(Handle, n, (XmlNodeList)args[0], Flags);
				case 2:
					return SWModuleActions.Generate(Handle, (XmlElement)args[0], Flags);
				default:
					return (Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_SWModule_Actions")
						?? Handle.Get<Access>().DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_SWModule_Actions")).GenerateMultiple(n, args);
			}
		}

 
		public override string ToString()
		{
			return "torneTec_EIF_Datahandler_SWModule_Actions";
		}
	}
}
