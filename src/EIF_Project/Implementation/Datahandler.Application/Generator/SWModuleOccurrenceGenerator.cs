/*
 * Generator for software-module occurrences that keeps a cache of symbols grouped by address. The
 * constructor reads every top node of the relation stored in the handle as
 * "torneTec_EIF_Datahandler_Symbol" and files each symbol under its Address value. Calls that take
 * an address pass this cache on to SWModuleOccurrence.Generate. A bool argument clears the cache
 * when false, and argument lists that match no row are forwarded to another occurrence generator.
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
using torneTec.EIF.Dataobject.Definitions.SWModule.Occurrence;

namespace torneTec.EIF.Datahandler.Application.Generator
{
	public class SWModuleOccurrenceGenerator : GeneratorBase<IObjectBase>
	{
		private Container Handle;
		private Container Flags;

		/// <summary>
		/// Maps an address, narrowed to UInt32, to every symbol found at it.
		/// </summary>
		private Dictionary<UInt32, IEnumerable<IObjectBase>> SymbolsCache = new Dictionary<UInt32, IEnumerable<IObjectBase>>();

		static Type[][] Usages = new Type[][] {
			new Type[] { typeof(UInt64), typeof(Container) },					// single occurrence
			new Type[] { typeof(XmlNodeList) },													// occurrence from XmlNodeList
			new Type[] { typeof(XmlElement) },													// occurrence from single XmlNode
			new Type[] { typeof(UInt64), typeof(Flags) },					// single occurrence
			new Type[] { typeof(bool) }															// cache usage	false: clear cache
		};



		public SWModuleOccurrenceGenerator(IList args)
		{
			Handle = ((Container)args[0]).Clone();
			Flags = ((Container)args[1]).Clone();

			Access Access = Handle.Get<Access>();
			IDataAccessor<UInt64> DatAddress = Access.DataAspect.GetDataAccessor<UInt64>("Address");

			IRelationAccessor iRelSymbol = Handle.Get<IRelationAccessor>("torneTec_EIF_Datahandler_Symbol");
			// Without a symbol relation in the handle the cache stays empty.
			if ( null != iRelSymbol )
				foreach ( IObjectBase obSymbol in iRelSymbol.TopNodes)
				{
					UInt32 address = (UInt32)DatAddress.GetValue( obSymbol );
					// A further symbol at a known address replaces the entry with a copied list
					// holding both, so two symbols at 0x100 end up as one key with a two-element
					// list.
					if ( !this.SymbolsCache.ContainsKey(address) )
					{
						IList<IObjectBase> symbol = new List<IObjectBase>() { obSymbol };
						this.SymbolsCache.Add( address, symbol );
					}
					else
					{
						IList<IObjectBase> symbol = this.SymbolsCache[address].ToList<IObjectBase>();
						symbol.Add( obSymbol );

						this.SymbolsCache.Remove( address );
						this.SymbolsCache.Add( address, symbol );
					}

				}
		}
		public override IEnumerable<IObjectBase> GenerateMultiple1(int n, IList args)
		{
			List<IObjectBase> iObsResult = new List<IObjectBase>();

			int match = ArgumentParser.CheckArgumentSchema(args, Usages);
			switch (match)
			{
				case 0:
					return Function.SWModuleOccurrence.Generate(
						this.Handle, n,
						(UInt64)args[0], (Container)args[1], this.SymbolsCache);
				case 1:
					return Function.SWModuleOccurrence.Generate(this.Handle, n, (XmlNodeList)args[0], Flags);
				case 2:
					iObsResult.Add(Function.SWModuleOccurrence.Generate(this.Handle, (XmlElement)args[0], Flags));
					return iObsResult;
				case 3:
					return Function.SWModuleOccurrence.Generate(this.Handle, n, (UInt64)args[0], (Flags)args[1], this.SymbolsCache);
				case 4:
					this.ClearSymbolsCache( (bool)args[0] );
					// The cache call returns a one-element list holding null rather than an empty
					// list.
					iObsResult.Add(null);
					return iObsResult;
				default:
					return (Handle.Get<IGenerator<IObjectBase>>("torneTec_EIF_Datahandler_SWModule_Occurrence")
						?? Handle.Get<Access>().DataAspect.GetGenerator<IObjectBase>("torneTec_EIF_SWModule_Occurrence")).GenerateMultiple1(n, args);
			}
		}

		private void ClearSymbolsCache(bool savecache)
		{
			// true keeps the cache, while false empties it and requests a garbage collection.
			if (!savecache)
			{
				this.SymbolsCache.Clear();
				GC.Collect();
			}
		}


		public override string ToString()
		{
			return "torneTec_EIF_Datahandler_SWModule_Occurrence";
		}
	}
}
