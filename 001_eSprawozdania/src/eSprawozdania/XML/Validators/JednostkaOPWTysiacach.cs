/*
 * Validates an XML file for the JednostkaOPWTysiacach report type. The base class gets that type's
 * JpkProp.Values entry and the workbook path, and ValidateXml fails whenever
 * validationErrorMessage is not empty.
 */
using JPK.Helpers;

namespace eSprawozdania.Xml.Validators
{
    public class JednostkaOPWTysiacach : Validator
    {
        public JednostkaOPWTysiacach(string xlsxPath)
            : base(JpkProp.Values[JpkType.JednostkaOPWTysiacach], xlsxPath)
        {
        }

        protected override bool ValidateXml()
        {
            var isValid = true;

            while (reader.Read() && counter < linesToValidation)
            {
            }

            // The result rests only on validationErrorMessage, and the read loop above sets
            // nothing itself.
            if (!string.IsNullOrEmpty(validationErrorMessage))
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
