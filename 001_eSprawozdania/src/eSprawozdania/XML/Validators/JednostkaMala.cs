/*
 * Validates a JednostkaMala report: the base reader checks each node against the schema, and this
 * class only decides pass or fail.
 */
using JPK.Helpers;

namespace eSprawozdania.Xml.Validators
{
    public class JednostkaMala : Validator
    {
        public JednostkaMala(string xlsxPath)
            : base(JpkProp.Values[JpkType.JednostkaMala], xlsxPath)
        {
        }

        protected override bool ValidateXml()
        {
            var isValid = true;

            while (reader.Read() && counter < linesToValidation)
            {
            }

            // Fails only on error-severity events. Warnings are counted but kept in a separate
            // message.
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
