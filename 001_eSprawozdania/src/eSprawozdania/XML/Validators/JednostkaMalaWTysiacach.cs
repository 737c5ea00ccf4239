/*
 * Schema check for the JednostkaMalaWTysiacach report type. It reads until the end or until the
 * issue cap is reached, then fails if any error text exists.
 */
using JPK.Helpers;

namespace eSprawozdania.Xml.Validators
{
    public class JednostkaMalaWTysiacach : Validator
    {
        public JednostkaMalaWTysiacach(string xlsxPath)
            : base(JpkProp.Values[JpkType.JednostkaMalaWTysiacach], xlsxPath)
        {
        }

        protected override bool ValidateXml()
        {
            var isValid = true;

            while (reader.Read() && counter < linesToValidation)
            {
            }

            // An empty error string means that only warnings, or nothing, were reported.
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
