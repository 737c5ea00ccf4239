/*
 * Declares an internal model class that has no members at all.
 */
namespace eSprawozdania.Models
{
    internal class BankWZlotychModel
    {
    }
}
