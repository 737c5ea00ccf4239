/*
 * An exception that carries only a message, passed unchanged to Exception.
 */
using System;

namespace JPK.Helpers
{
    public class ExcelWorksheetException : Exception
    {
        public ExcelWorksheetException(string message)
            : base(message)
        {
        }
    }
}
