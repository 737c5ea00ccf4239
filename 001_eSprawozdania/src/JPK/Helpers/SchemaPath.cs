/*
 * Holds the manifest resource names of XSD schemas: shared structure and type definitions, code
 * lists, and per-report-type schemas. The fields are static but not readonly, so code in the
 * assembly can reassign them.
 */
namespace JPK.Helpers
{
    internal static class SchemaPath
    {
        static internal string StrukturyDanych = "eSprawozdania.Scheme.StrukturyDanych_v4-0E.xsd";
        static internal string ElementarneTypyDanych = "eSprawozdania.Scheme.ElementarneTypyDanych_v4-0E.xsd";
        /// <summary>
        /// Only the shared bank and insurance structures have fields here; their top-level report
        /// schemas are named only in JpkProp.
        /// </summary>
        static internal string BankStrukturyDanychSprFin = "eSprawozdania.Scheme.BankStrukturyDanychSprFin_v1-0.xsd";
        static internal string StrukturyDanychSprFin = "eSprawozdania.Scheme.StrukturyDanychSprFin_v1-0.xsd";
        static internal string KodyUrzedow = "eSprawozdania.Scheme.KodyUrzedowSkarbowych_v4-0E.xsd";
        static internal string KodyKrajow = "eSprawozdania.Scheme.KodyKrajow_v4-1E.xsd";
        static internal string KodyPKD = "eSprawozdania.Scheme.KodyPKD_v2-0E.xsd";
        static internal string JednostkaInnaStruktury = "eSprawozdania.Scheme.JednostkaInnaStrukturyDanychSprFin_v1-0.xsd";
        /// <summary>
        /// From here down, the WZlotych and WTysiacach names equal XmlSchema values in JpkProp,
        /// which are written there as separate literals, so a renamed resource needs both updated.
        /// </summary>
        static internal string JednostkaInnaWZlotych = "eSprawozdania.Scheme.JednostkaInnaWZlotych_v1-0.xsd";
        static internal string JednostkaInnaWTysiacach = "eSprawozdania.Scheme.JednostkaInnaWTysiacach_v1-0.xsd";
        static internal string JednostkaMalaStruktury = "eSprawozdania.Scheme.JednostkaMalaStrukturyDanychSprFin_v1-0.xsd";
        static internal string JednostkaMalaWZlotych = "eSprawozdania.Scheme.JednostkaMalaWZlotych_v1-0.xsd";
        static internal string JednostkaMalaWTysiacach = "eSprawozdania.Scheme.JednostkaMalaWTysiacach_v1-0.xsd";
        static internal string ZakladUbezpieczenStruktury = "eSprawozdania.Scheme.ZakladUbezpieczenStrukturyDanychSprFin_v1-0.xsd";
        static internal string JednostkaOPStruktury = "eSprawozdania.Scheme.JednostkaOpStrukturyDanychSprFin_v1-0.xsd";
        static internal string JednostkaOPWZlotych = "eSprawozdania.Scheme.JednostkaOpWZlotych_v1-0.xsd";
        static internal string JednostkaOPWTysiacach = "eSprawozdania.Scheme.JednostkaOpWTysiacach_v1-0.xsd";
    }
}
