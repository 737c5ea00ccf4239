/*
 * Schema-validates an XML report using the properties stored under JpkType.BankWZlotychDemo.
 * Warnings alone never make it invalid.
 */
using JPK.Helpers;

namespace eSprawozdania.Xml.Validators
{
    public class BankWZlotych : Validator
    {
        public BankWZlotych(string xlsxPath)
            : base(JpkProp.Values[JpkType.BankWZlotychDemo], xlsxPath)
        { }

        protected override bool ValidateXml()
        {
            var isValid = true;

            // Each Read fires validation events. The loop ends at end of input or when counter
            // reaches linesToValidation.
            while (reader.Read() && counter < linesToValidation) { }
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                isValid = false;
            }
            return isValid;
        }
    }
}
