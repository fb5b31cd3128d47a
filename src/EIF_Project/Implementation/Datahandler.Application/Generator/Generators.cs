/*
 * Registers the Datahandler generator names and maps each to a factory method, alongside the tag
 * generator that dispatches on argument shape. The symbol name is served by the data aspect's
 * "torneTec_EIF_Symbol" generator with the same arguments, while the others construct a dedicated
 * generator object from args. TagGenerator matches call arguments against its Usages table, routes
 * each known shape to the Tag functions, and passes anything else to the underlying
 * "torneTec_EIF_Tag" generator.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Helpers.Generator;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Datahandler.Application.Generator {

  [Generator("torneTec_EIF_Datahandler_Symbol")]
  [Generator("torneTec_EIF_Datahandler_SWModule_Occurrence")]
  [Generator("torneTec_EIF_Datahandler_Memory")]
  [Generator("torneTec_EIF_Datahandler_SWModule")]
  [Generator("torneTec_EIF_Datahandler_Segment")]
  [Generator("torneTec_EIF_Datahandler_SWModule_Actions")]
  [Generator("torneTec_EIF_Datahandler_Tag")]
  public class Generators {
    [GeneratorProvider("torneTec_EIF_Datahandler_SWModule_Occurrence")]
    public static IGenerator<IObjectBase> SWModuleOccurrence(IInitializationInfo initInfo, IList args) {
      return new SWModuleOccurrenceGenerator(args);
    }

    [GeneratorProvider("torneTec_EIF_Datahandler_SWModule")]
    public static IGenerator<IObjectBase> SWModule(IInitializationInfo initInfo, IList args) {
      return new SWModuleGenerator(args);
    }

    [GeneratorProvider("torneTec_EIF_Datahandler_Segment")]
    public static IGenerator<IObjectBase> Segment(IInitializationInfo initInfo, IList args) {
      return new SegmentGenerator(args);
    }

    [GeneratorProvider("torneTec_EIF_Datahandler_Symbol")]
    public static IGenerator<IObjectBase> Symbol(IInitializationInfo initInfo, IList args) {
      return initInfo.Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Symbol", args);
    }

    [GeneratorProvider("torneTec_EIF_Datahandler_Memory")]
    public static IGenerator<IObjectBase> Memory(IInitializationInfo initInfo, IList args) {
      return new MemoryGenerator(args);
    }

    [GeneratorProvider("torneTec_EIF_Datahandler_Tag")]
    public static IGenerator<IObjectBase> Tag(IInitializationInfo initInfo, IList args) {
      return new TagGenerator(args);
    }

    [GeneratorProvider("torneTec_EIF_Datahandler_SWModule_Actions")]
    public static IGenerator<IObjectBase> SWModuleActions(IInitializationInfo initInfo, IList args) {
      return new SWModuleActionsGenerator(args);
    }
  }

  public class TagGenerator : GeneratorBase<IObjectBase> {
    Container Handle;
    Container Flags;
    /// <summary>
    /// args[0] must be the handle container and args[1] the flags container; construction throws if
    /// either is missing or of another type.
    /// </summary>
    public TagGenerator(IList args) {
      Handle = ((Container)args[0]).Clone();
      Flags = ((Container)args[1]).Clone();
    }
    public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args) {

      // The returned index is the position of the matching entry in Usages, so reordering Usages
      // changes which case runs.
      int index = torneTec.EIF.Tools.ArgumentParser.CheckArgumentSchema(args, Usages);

      switch (index) {
        case 0:
          // This shape makes n tags and uses the call's own flags container, not the stored Flags.
          return torneTec.EIF.Datahandler.Application.Function.Tag.Generate(Handle, n, (string)args[0], (string)args[1], (Container)args[2]);
        case 1:
          return torneTec.EIF.Datahandler.Application.Function.Tag.Generate(Handle, n, (System.Xml.XmlNodeList)args[0], Flags);
        case 2:
          // A single XmlElement yields one tag whatever n is.
          return new List<IObjectBase> { torneTec.EIF.Datahandler.Application.Function.Tag.Generate(Handle, (System.Xml.XmlElement)args[0], Flags) };
        // Any other index hands the same n and args to the underlying tag generator, preferring
        // one stored in the handle.
        default:
          return (Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_Tag") ?? Handle.Get<Access>().DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Tag")).GenerateMultiple(n, args);
      }

    }
    public override string ToString() {
      return "torneTec_EIF_Datahandler_Tag";
    }
    static Type[][] Usages = new Type[][] { new Type[] { typeof(string), typeof(string), typeof(Container) }, new Type[] { typeof(System.Xml.XmlNodeList) }, new Type[] { typeof(System.Xml.XmlElement) } };

  }

}
