/*
 * Creates tag data objects from name/value pairs or from XML Tag elements, nesting child Tag
 * elements under their parent through the tag relation. Each entry point prefers a generator or
 * relation stored in the handle under "torneTec_EIF_Tag" and otherwise takes one from the handle's
 * Access data aspect.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using TorneTec.Hbc.Data;
using torneTec.EIF.XmlImporter;

namespace torneTec.EIF.Datahandler.Application.Function {

  public class Tag {

    /// <summary>
    /// Calls the single-tag overload n times, so n of zero or less gives an empty list.
    /// </summary>
    public static List<IObjectBase> Generate(Container Handle, int n, string name, string value, Container Flags) {
      var iDatBundles = new List<IObjectBase>(n) ;
      for (int i = 0; i < n; i++) {
        iDatBundles.Add (Generate(Handle, name, value, Flags));
      }
      return iDatBundles ;
    }
    public static IObjectBase Generate(Container Handle, string name, string value, Container Flags) {
      return Generate(Handle, name, value);
    }
    public static IObjectBase Generate(Container Handle, string name, string value) {
      var Access = Handle.Get<Access>();
      var iGen = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_Tag") ?? Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Tag");
      return iGen.Generate(name, value);
    }
    /// <summary>
    /// Produces one tag per XML node whatever n is; n only sets the list's initial capacity.
    /// </summary>
    public static List<IObjectBase> Generate(Container handle, int n, XmlNodeList XmlNodes, Container Flags) {
      var iDatBundles = new List<IObjectBase>(n);
      foreach (XmlNode XmlNode in XmlNodes) {
        IObjectBase iDatBundle = Generate(handle, XmlNode, Flags);
        iDatBundles.Add(iDatBundle) ;
      }
      return iDatBundles;
    }
    /// <summary>
    /// Name is required and Value defaults to an empty string; direct child Tag elements are built
    /// recursively and linked to this tag with one iRel.Add call, so nesting of any depth is kept.
    /// </summary>
    public static IObjectBase Generate(Container Handle, XmlNode XmlNode, Container Flags) {
      var XMLContent  = XMLImporter.GetXMLContent(XmlNode, torneTec_EIF_TagType);
      var Access = Handle.Get<Access>();
      var iGen   = Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_Tag") ?? Access.DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_Tag");
      var iRel   = Handle.Get<IRelationAccessor>("torneTec_EIF_Tag") ?? Access.DataAspect.GetRelationAccessor("torneTec_EIF_Tag", Handle);

      IObjectBase iDatBundle = iGen.Generate(XMLContent["Name"][0], XMLContent["Value"][0]) ;

      XmlNodeList xNodeList = XmlNode.SelectNodes("Tag");
      if (0 < xNodeList.Count) {
        IList<IObjectBase> iSubDatBundles    = Generate(Handle, xNodeList.Count, xNodeList, Flags);
        iRel.Add(iSubDatBundles, iDatBundle);
      }

      return iDatBundle;
    }
    public override string ToString() {
      return "torneTec_EIF_Datahandler_Tag";
    }
    static XMLImporter.XMLImportSchema[] torneTec_EIF_TagType = new XMLImporter.XMLImportSchema[] {
        new XMLImporter.XMLImportSchema("Name",  XMLImporter.XMLNodeImportType.Child),
        new XMLImporter.XMLImportSchema("Value", XMLImporter.XMLNodeImportType.Child, "")
      };

  }
}
