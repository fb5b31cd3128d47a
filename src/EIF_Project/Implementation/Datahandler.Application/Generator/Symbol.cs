/*
 * Datahandler for symbols that turns XML symbol descriptions, or name, address and length strings,
 * into symbol objects and adds them through the base Datahandler. The XML path reads Name,
 * Address, an optional Length defaulting to "0x0" and a Flags attribute, merges the listed flags
 * into the caller's, then passes everything to the string overload, which creates the object with
 * the inherited generator.
 */
using System;
using System.Linq;
using System.Xml;

using TorneTec.Hbc.Data;
using torneTec.EIF.Tools;
using torneTec.EIF.Action;
using torneTec.EIF.XmlImporter;
using torneTec.EIF.Dataobject.Definitions;
using torneTec.EIF.Datahandler.Palladion;
using torneTec.EIF.Dataobject.Definitions.Symbol;
using torneTec.EIF.Datahandler.Application.Function;

namespace torneTec.EIF.Datahandler.Application.Generator {
  // class Symbol

  public class Symbol : Palladion.Datahandler, ISymbol, iDatahandler {

    public Symbol(object baseObject)
      : base(baseObject) {
      }

    /// <summary>
    /// Accessor setup runs only after the base accepts the handle and flags; a base failure returns
    /// false at once.
    /// </summary>
    public override bool ObjectBaseSet(Container handle, Container flags) {
      if (!base.ObjectBaseSet(handle, flags)) {
        return false;
      }
      return InitAccessors(handle, flags);
    }

    /// <summary>
    /// Sets up no accessors of its own and always reports success.
    /// </summary>
    protected bool InitAccessors(Container handle, Container flags) {
      return true;
    }

    public Container Add(XmlNode xNode, Container flags) {
      var XMLContent = XMLImporter.GetXMLContent(xNode, torneTec_EIF_SymbolType);
      // Starts from the Symbol Flags already in the caller's container, so flags set there are
      // kept and only ORed with those named in XML.
      var _Flags = flags.Get<Flags>();
      // Each check matches a whole, case-sensitive list entry, so an unknown or misspelled name
      // adds nothing instead of failing.
      if (XMLContent["Flags"].Contains("Variable"))            { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.Variable;             };
      if (XMLContent["Flags"].Contains("Function"))            { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.Function;             };
      if (XMLContent["Flags"].Contains("ToplevelFunction"))    { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.ToplevelFunction;     };
      if (XMLContent["Flags"].Contains("EntryPoint"))          { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.EntryPoint;           };
      if (XMLContent["Flags"].Contains("Hidden"))              { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.Hidden;               };
      if (XMLContent["Flags"].Contains("Moveable"))            { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.Moveable;             };
      if (XMLContent["Flags"].Contains("LittleEndian"))        { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.LittleEndian;         };
      if (XMLContent["Flags"].Contains("BigEndian"))           { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.BigEndian;            };
      if (XMLContent["Flags"].Contains("ModuleInformation"))   { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.ModuleInformation;    };
      if (XMLContent["Flags"].Contains("ModuleParameter"))     { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.ModuleParameter;      };
      if (XMLContent["Flags"].Contains("Mandatory"))           { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.Mandatory;            };
      if (XMLContent["Flags"].Contains("Optional"))            { _Flags |= torneTec.EIF.Dataobject.Definitions.Symbol.Flags.Optional;             };

      // The merged flags go into a clone of the caller's container, which the string overload then
      // reads back.
      return Add(XMLContent["Name"][0],XMLContent["Address"][0],XMLContent["Length"][0], flags.Clone().Add(_Flags));

    }
    public Container Add(string name,string address, string length , Container flags ) {
      // A null length becomes an empty string, and the base Add is told whether the generator
      // returned an object, along with that object.
      var iDatIn = iGen.Generate(name, address, length ?? "", flags.Get<Flags>());
      return Add(iDatIn != null, iDatIn, flags);
    }
    static XMLImporter.XMLImportSchema[] torneTec_EIF_SymbolType = new XMLImporter.XMLImportSchema[] {
        new XMLImporter.XMLImportSchema("Name", XMLImporter.XMLNodeImportType.Child),
        new XMLImporter.XMLImportSchema("Address", XMLImporter.XMLNodeImportType.Child),
        new XMLImporter.XMLImportSchema("Length", XMLImporter.XMLNodeImportType.Child, "0x0"),
        new XMLImporter.XMLImportSchema("Flags", XMLImporter.XMLNodeImportType.Attribute, ""),
        new XMLImporter.XMLImportSchema("Priority",  XMLImporter.XMLNodeImportType.Child, "")
      };
  }
}
