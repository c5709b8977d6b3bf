/*
 * Describes a numbered register with a display name and an optional current product, and builds
 * display text from them. Two instances are equal when both number and name match, while the hash
 * uses only the number, so equal objects always share a hash.
 */
using System;
using MeterService.Models.Resources;

namespace MeterService.Models
{
    public class RegisterInfo
    {
        public byte RegisterNumber { get; set; }
        public String Name { get; set; }
        public String CurrentProduct { get; set; }
        public string StringWithProduct
        {
            get
            {
                // For example, Name "Pump" with number 3 and product "Diesel" gives "Pump (3)",
                // then a new line, the localized last-product label and a colon, then "Diesel" on
                // its own line; with no product the text stays "Pump (3)".
                var text = $"{Name} ({RegisterNumber})";

                if (!String.IsNullOrEmpty(CurrentProduct))
                    text += "\n" + AppResources.RegisterInfo_LastProduct + ":\n" + CurrentProduct;

                return text;
            }
        }

        public bool HasProduct => !String.IsNullOrEmpty(CurrentProduct);

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(Object obj)
        {
            switch (obj)
            {
                case RegisterInfo registerInfo:
                    return registerInfo.RegisterNumber == RegisterNumber && registerInfo.Name.Equals(Name);
                default:
                    return false;
            }
        }

        public override int GetHashCode()
        {
            return RegisterNumber.GetHashCode();
        }
    }
}
