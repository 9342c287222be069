/*
 * Describes where an eKasa device is located, as GPS coordinates, a postal address or free text,
 * and ToString formats whichever form Type selects.
 */
using System;
using System.ComponentModel;
using Galviren.Classes.ProcessingData;

namespace Galviren.Classes
{
    public class EKasaLocation
    {
        public EKasaLocationType Type;
        public decimal Longitude;
        public decimal Latitude;
        public string StreetName;
        public string BuildingNumber;
        public string PropertyRegNumber;
        public string Municipality;
        public string PostalCode;
        public string Description;

        public override string ToString()
        {
            string loc = "";
            switch (this.Type)
            {
                case EKasaLocationType.GPS:
                    // Longitude is printed before latitude.
                    loc = $"GPS súradnice {this.Longitude}, {this.Latitude}";
                    break;
                case EKasaLocationType.Adress:
                    // The address is street, property registration number, slash, building number,
                    // comma, municipality and postal code; null parts concatenate as empty text.
                    loc = "adresa: " + this.StreetName + " " + this.PropertyRegNumber + " / " + this.BuildingNumber + ", " +
                        this.Municipality + " " + this.PostalCode;
                    break;
                case EKasaLocationType.Other:
                    loc = "iné " + this.Description;
                    break;
            }
            // A Type that matches none of the cases returns an empty string.
            return loc;
        }
    }
}
