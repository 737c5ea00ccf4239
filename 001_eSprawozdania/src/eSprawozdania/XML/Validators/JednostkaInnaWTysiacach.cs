/*
 * Runs schema validation for the JednostkaInnaWTysiacach report type. The result depends on the
 * errors the base handler gathers while the reader advances.
 */
using JPK.Helpers;

namespace eSprawozdania.Xml.Validators
{
    public class JednostkaInnaWTysiacach : Validator
    {
        public JednostkaInnaWTysiacach(string xlsxPath)
            : base(JpkProp.Values[JpkType.JednostkaInnaWTysiacach], xlsxPath)
        {
        }

        protected override bool ValidateXml()
        {
            var isValid = true;

            // Stops at end of input, or once errors and warnings together reach the cap (six by
            // default).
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
