/*
 * Lists the report template kinds; TemplateCreator maps each value to a template path and cell
 * layout.
 */
namespace JPK.Helpers
{
    internal enum JpkType
    {
        BankWZlotych,
        BankWZlotychDemo,
        JednostkaInna,
        JednostkaInnaWTysiacach,
        JednostkaMala,
        JednostkaMalaWTysiacach,
        ZakladUbezpieczen,
        JednostkaOP,
        JednostkaOPWTysiacach
    }
}
