/*
 * Registers the relation accessor names of this datahandler and supplies one provider method for
 * each name. All providers but one forward to the data aspect's GetRelationAccessor1. They map
 * each torneTec_EIF_Datahandler_ name to the same name without the Datahandler_ part and pass the
 * caller's args through untouched. The SWModule2Application provider builds its accessor directly
 * from args instead.
 */
using System.Collections;
using TorneTec.Hbc.Data;
using TorneTec.Hbc.Data.Management;

namespace torneTec.EIF.Datahandler.Application.Relation
{
  /// <summary>
  /// Each of the eighteen names listed here is matched by exactly one provider method below that
  /// carries the same name in its provider attribute.
  /// </summary>
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SymbolInverse")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SWModule_OccurrenceInverse")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SWModule")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SWModuleInverse")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_Symbol")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_Segment")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SWModule_Occurrence")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SWModule_Parameter")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SWModule_ParameterInverse")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SWModule_Actions")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SegmentInverse")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_Application")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_ApplicationInverse")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_Memory")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_MemoryInverse")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_Tag")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_TagInverse")]
  [RelationAccessorAttribute("torneTec_EIF_Datahandler_SWModule2Application")]
  public class Relations
  {
    /// <summary>
    /// The providers are static and keep no state. The data aspect is read from initInfo on every
    /// call, and args is forwarded without being inspected.
    /// </summary>
    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_Application")]
    public static IRelationAccessor ApplicationRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_Application", args);
    }

    /// <summary>
    /// Inverse names follow the same mapping and keep their Inverse suffix, giving
    /// torneTec_EIF_ApplicationInverse here.
    /// </summary>
    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_ApplicationInverse")]
    public static IRelationAccessor ApplicationInverseRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_ApplicationInverse", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_Memory")]
    public static IRelationAccessor MemoryRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_Memory", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_MemoryInverse")]
    public static IRelationAccessor MemoryInverseRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_MemoryInverse", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_Tag")]
    public static IRelationAccessor TagRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_Tag", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_TagInverse")]
    public static IRelationAccessor TagInverseRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_TagInverse", args);
    }

    /// <summary>
    /// An underscore after SWModule survives the mapping, so the forwarded name is
    /// torneTec_EIF_SWModule_Occurrence.
    /// </summary>
    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SWModule_Occurrence")]
    public static IRelationAccessor SWModuleOccurrenceRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SWModule_Occurrence", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SWModule_OccurrenceInverse")]
    public static IRelationAccessor SWModuleOccurrenceInverseRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SWModule_OccurrenceInverse", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SWModule_Parameter")]
    public static IRelationAccessor SWModuleOccurrenceParameterRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SWModule_Parameter", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SWModule_ParameterInverse")]
    public static IRelationAccessor SWModuleOccurrenceParameterInverseRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SWModule_ParameterInverse", args);
    }

    /// <summary>
    /// This forwards to torneTec_EIF_Segment, the same relation name that UpdateSegments in
    /// SegmentableInt reads from its handle.
    /// </summary>
    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_Segment")]
    public static IRelationAccessor SegmentRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_Segment", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SegmentInverse")]
    public static IRelationAccessor SegmentInverseRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SegmentInverse", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SWModule")]
    public static IRelationAccessor SWModuleRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SWModule", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SWModuleInverse")]
    public static IRelationAccessor SWModuleInverseRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SWModuleInverse", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_Symbol")]
    public static IRelationAccessor SymbolRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_Symbol", args);
    }

    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SymbolInverse")]
    public static IRelationAccessor SymbolInverseRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SymbolInverse", args);
    }

    /// <summary>
    /// Like SWModule2Application, this relation has no inverse name registered on the class.
    /// </summary>
    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SWModule_Actions")]
    public static IRelationAccessor SWModuleActionsRelation(IInitializationInfo initInfo, IList args)
    {
      return initInfo.Access.DataAspect.GetRelationAccessor1("torneTec_EIF_SWModule_Actions", args);
    }

    /// <summary>
    /// This is the only provider that skips the data aspect: it constructs SWModule2Application
    /// from args alone and does not use initInfo.
    /// </summary>
    [RelationAccessorProviderAttribute("torneTec_EIF_Datahandler_SWModule2Application")]
    public static IRelationAccessor SWModule2ApplicationRelation(IInitializationInfo initInfo, IList args)
    {
      return new SWModule2Application(args);
    }
  }
}
