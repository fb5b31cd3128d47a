/*
 * Generator for the Datahandler SWModule name: it keeps the handle and flags containers from
 * construction, routes an XML node list or element, each paired with a string, to the SWModule
 * functions, and delegates any other argument shape to the underlying "torneTec_EIF_SWModule"
 * generator.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;

namespace torneTec.EIF.Datahandler.Application.Generator {
  public class SWModuleGenerator : GeneratorBase<IObjectBase> {
    Container Handle;
    Container Flags;
    public SWModuleGenerator(IList args) {
      Handle = ((Container)args[0]).Clone();
      Flags = ((Container)args[1]).Clone();
    }
    public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args) {

      int index = torneTec.EIF.Tools.ArgumentParser.CheckArgumentSchema(args, Usages);

      switch (index) {
        case 0:
          return torneTec.EIF.Datahandler.Application.Function.SWModule.Generate(Handle, n, (XmlNodeList)args[0], (string)args[1], Flags);
        case 1:
          // An XmlElement with a string yields exactly one module object, and n plays no part on
          // this path.
          return new List<IObjectBase> { torneTec.EIF.Datahandler.Application.Function.SWModule.Generate(Handle, (XmlElement)args[0], (string)args[1], Flags) };
        default:
          return (Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_SWModule") ?? Handle.Get<Access>().DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_SWModule")).GenerateMultiple(n, args);
      }

    }
    public override string ToString() {
      return "torneTec_EIF_Datahandler_SWModule";
    }
    static Type[][] Usages = new Type[][] { new Type[] { typeof(XmlNodeList), typeof(string) }, new Type[] { typeof(XmlElement), typeof(string) } };

  }

}
