/*
 * Validates a JednostkaOP report by streaming it through the schema-validating reader built in
 * Validator, then checking the collected errors.
 */
using JPK.Helpers;

namespace eSprawozdania.Xml.Validators
{
    public class JednostkaOP : Validator
    {
        public JednostkaOP(string xlsxPath)
            : base(JpkProp.Values[JpkType.JednostkaOP], xlsxPath)
        {
        }

        protected override bool ValidateXml()
        {
            var isValid = true;

            // Validation happens as a side effect of Read, so no per-node work is needed here.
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
