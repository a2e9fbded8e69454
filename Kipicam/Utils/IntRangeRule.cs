/*
 * WPF validation rule accepting text that parses as an integer from Min to Max inclusive.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Home.Utils
{
    public class IntRangeRule : ValidationRule
    {
        /// <summary>
        /// Min and Max default to 0, so unless they are set only 0 passes.
        /// </summary>
        public int Min
        {
            get; set;
        }

        public int Max
        {
            get; set;
        }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {            
            int iValue = 0;
            try
            {
                // Empty text stays 0 and passes only if 0 is in range; null, non-string values,
                // overflow and non-digits all throw and report forbidden characters.
                if (((String)value).Length > 0)
                {
                    iValue = Int32.Parse((String)value);
                }
            }
            catch (Exception)
            {
                return new ValidationResult(false, "Caractère(s) interdit(s)");
            }

            if ((iValue < Min) || (iValue > Max))
            {
                return new ValidationResult(false,String.Concat("Entrez une valeur entre : ",Min, " et ",Max,"."));
            }

            return new ValidationResult(true, null);
        }
    }
}
