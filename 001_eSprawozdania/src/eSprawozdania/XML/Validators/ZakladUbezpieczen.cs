using JPK.Helpers;

namespace eSprawozdania.Xml.Validators
{
    public class ZakladUbezpieczen : Validator
    {
        public ZakladUbezpieczen(string xlsxPath)
            : base(JpkProp.Values[JpkType.ZakladUbezpieczen], xlsxPath)
        {
        }

        protected override bool ValidateXml()
        {
            var isValid = true;

            // Reading drives schema validation; it stops at the end or once warnings and errors
            // together reach linesToValidation.
            while (reader.Read() && counter < linesToValidation)
            {
            }

            // Only errors fail the check; warnings count toward the cap but are otherwise ignored.
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
