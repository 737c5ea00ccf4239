/*
 * Describes each supported report type and holds JpkProp.Values, a static map from JpkType to its
 * description. Each entry ties a type to an embedded Excel template resource, a default output
 * file name and an XSD schema resource, plus a code, variant and schema version. Lookups with the
 * indexer throw KeyNotFoundException for a JpkType that has no entry.
 */
using System;
using System.Collections.Generic;

namespace JPK.Helpers
{
    /// <summary>
    /// A plain property bag: only SystemCode is computed, and the others have plain getters and
    /// setters.
    /// </summary>
    public class JpkProperties
    {
        internal JpkType Type { get; set; }
        /// <summary>
        /// ExcelTempPath and XmlSchema hold manifest resource names in dotted form, not file-system
        /// paths.
        /// </summary>
        internal string ExcelTempPath { get; set; }
        internal string DefaultFileName { get; set; }
        internal string XmlSchema { get; set; }
        /// <summary>
        /// Built on each read from Code and Variant; for example, Code "JednostkaMala" and Variant
        /// "1" give "JednostkaMala (1)".
        /// </summary>
        internal string SystemCode { get { return Code + " (" + Variant + ")"; } }
        internal string Code { get; set; }
        internal string Variant { get; set; }
        internal string SchemaVersion { get; set; }
        internal string ShortName { get; set; }
    }

    /// <summary>
    /// Values is a mutable static field, so any code in the assembly can replace it or change its
    /// entries.
    /// </summary>
    static class JpkProp
    {
        /// <summary>
        /// Holds nine entries. In each, ShortName and Code equal the enum member's name, and
        /// Variant and SchemaVersion are "1". BankWZlotychDemo shares the default file name
        /// "BankWZlotych" with BankWZlotych but uses its own template and Demo schema.
        /// JednostkaMalaWTysiacach uses the shortened file name "JednostkaMalaWTys". The schema
        /// names for the JednostkaInna, JednostkaMala and JednostkaOP types repeat SchemaPath's
        /// literals, so a renamed resource must be changed in both places. A duplicate key in this
        /// initializer would throw when the class is first used.
        /// </summary>
        internal static Dictionary<JpkType, JpkProperties> Values = new Dictionary<JpkType, JpkProperties>()
        {
            {
                JpkType.BankWZlotych,
                new JpkProperties()
                {
                    Type = JpkType.BankWZlotych, ShortName = "BankWZlotych", Code = "BankWZlotych",  Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.BankWZlotych.xlsx", DefaultFileName = "BankWZlotych", XmlSchema = "eSprawozdania.Scheme.BankWZlotych_v1-0.xsd",
                }
            },
            {
                JpkType.BankWZlotychDemo,
                new JpkProperties()
                {
                    Type = JpkType.BankWZlotychDemo, ShortName = "BankWZlotychDemo", Code = "BankWZlotychDemo",  Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.BankWZlotychDemo.xlsx", DefaultFileName = "BankWZlotych", XmlSchema = "eSprawozdania.Scheme.BankWZlotych_v1-0_Demo.xsd",
                }
            },
            {
                JpkType.JednostkaInna,
                new JpkProperties()
                {
                    Type = JpkType.JednostkaInna, ShortName = "JednostkaInna", Code = "JednostkaInna", Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.JednostkaInna.xlsx", DefaultFileName = "JednostkaInna", XmlSchema = "eSprawozdania.Scheme.JednostkaInnaWZlotych_v1-0.xsd",
                }
            }
            ,
            {
                JpkType.JednostkaInnaWTysiacach,
                new JpkProperties()
                {
                    Type = JpkType.JednostkaInnaWTysiacach, ShortName = "JednostkaInnaWTysiacach", Code = "JednostkaInnaWTysiacach", Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.JednostkaInnaWTysiacach.xlsx", DefaultFileName = "JednostkaInnaWTysiacach", XmlSchema = "eSprawozdania.Scheme.JednostkaInnaWTysiacach_v1-0.xsd",
                }
            }
            ,
            {
                JpkType.JednostkaMala,
                new JpkProperties()
                {
                    Type = JpkType.JednostkaMala,  ShortName = "JednostkaMala", Code = "JednostkaMala", Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.JednostkaMala.xlsx", DefaultFileName = "JednostkaMala", XmlSchema = "eSprawozdania.Scheme.JednostkaMalaWZlotych_v1-0.xsd",
                }
            },
            {
                JpkType.JednostkaMalaWTysiacach,
                new JpkProperties()
                {
                    Type = JpkType.JednostkaMalaWTysiacach,  ShortName = "JednostkaMalaWTysiacach", Code = "JednostkaMalaWTysiacach", Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.JednostkaMalaWTysiacach.xlsx", DefaultFileName = "JednostkaMalaWTys", XmlSchema = "eSprawozdania.Scheme.JednostkaMalaWTysiacach_v1-0.xsd",
                }
            },
            {
                JpkType.ZakladUbezpieczen,
                new JpkProperties()
                {
                    Type = JpkType.ZakladUbezpieczen,  ShortName = "ZakladUbezpieczen", Code = "ZakladUbezpieczen", Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.ZakladUbezpieczen.xlsx", DefaultFileName = "ZakladUbezpieczen", XmlSchema = "eSprawozdania.Scheme.ZakladUbezpieczenWZlotych_v1-0.xsd",
                }
            },
            {
                JpkType.JednostkaOP,
                new JpkProperties()
                {
                    Type = JpkType.JednostkaOP,  ShortName = "JednostkaOP", Code = "JednostkaOP", Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.JednostkaOP.xlsx", DefaultFileName = "JednostkaOP", XmlSchema = "eSprawozdania.Scheme.JednostkaOpWZlotych_v1-0.xsd",
                }
            },
            {
                JpkType.JednostkaOPWTysiacach,
                new JpkProperties()
                {
                    Type = JpkType.JednostkaOPWTysiacach,  ShortName = "JednostkaOPWTysiacach", Code = "JednostkaOPWTysiacach", Variant = "1", SchemaVersion = "1", ExcelTempPath = "eSprawozdania.Templates.JednostkaOPWTysiacach.xlsx", DefaultFileName = "JednostkaOPWTysiacach", XmlSchema = "eSprawozdania.Scheme.JednostkaOpWTysiacach_v1-0.xsd",
                }
            },
        };
    }
}
