/*
 * Generator that hands all work to a Function.Memory instance, built from the two Containers
 * passed at construction. GenerateMultiple1 chooses the Generate overload by which argument schema
 * args matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Helpers.Misc;
using torneTec.EIF.Datahandler.Application.Function;
using torneTec.EIF.Datahandler.Application.Relation;
using torneTec.EIF.Tools;
using System.Xml;

namespace torneTec.EIF.Datahandler.Application.Generator
{
  public class MemoryGenerator : GeneratorBase<IObjectBase>
  {
    private Function.Memory MemoryTool;

    /// <summary>
    /// The index of the matching schema selects the case in GenerateMultiple1, so the order here
    /// must stay in step with those cases.
    /// </summary>
    private Type[][] ArgumentSchemas = 
    {
      new Type[] { typeof(IRelationAccessor), typeof(torneTec.EIF.Dataobject.Definitions.Memory.Flags) },
      new Type[] { typeof(IRelationAccessor), typeof(System.Xml.XmlNodeList) }
    };

    public MemoryGenerator(IList args)
    {
      InitAccessors((Container)args[0], (Container)args[1]);
    }

    private void InitAccessors(Container Handle, Container Flags)
    {
      MemoryTool = new Function.Memory(Handle, Flags);
    }

    public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
    {
      switch (ArgumentParser.CheckArgumentSchema(args, ArgumentSchemas))
      {
        case 0:
          return MemoryTool.Generate(n, (IRelationAccessor)args[0], (torneTec.EIF.Dataobject.Definitions.Memory.Flags)args[1]);
        case 1:
          return MemoryTool.Generate(n, (IRelationAccessor)args[0], (XmlNodeList)args[1]);
        // Arguments that match neither schema go unchanged to the memory tool's own generator.
        default:
          return MemoryTool.iGenMemory.GenerateMultiple1(n, args);
      }
    }

    public override string ToString()
    {
      return "torneTec_EIF_Datahandler_Memory";
    }
  }
}
