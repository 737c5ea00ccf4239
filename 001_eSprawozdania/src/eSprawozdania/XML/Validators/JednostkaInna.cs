/*
 * Validates an XML report against the schema held under JpkType.JednostkaInna, using the reader
 * and error handler set up in Validator.
 */
using JPK.Helpers;

namespace eSprawozdania.Xml.Validators
{
    public class JednostkaInna : Validator
    {
        public JednostkaInna(string xlsxPath)
            : base(JpkProp.Values[JpkType.JednostkaInna], xlsxPath)
        {
        }

        protected override bool ValidateXml()
        {
            var isValid = true;

            // The body is empty because reading alone triggers validation. Reading stops early
            // once linesToValidation issues have been reported.
            while (reader.Read() && counter < linesToValidation)
            {
            }

            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
