using System;

namespace Galviren
{
	/// <summary>
	/// A sale location given as GPS coordinates, an address or free text, depending on Type.
	/// </summary>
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

		/// <summary>
		/// Builds a Slovak-language description; for an unknown Type it returns "".
		/// </summary>
		public override string ToString()
		{
			string t = "";
			switch (Type)
			{
				case EKasaLocationType.GPS:
					// Longitude is printed before latitude.
					t = $"GPS súradnice {Longitude}, {Latitude}";
					break;
				case EKasaLocationType.Adress:
					t = $"adresa: {StreetName} {PropertyRegNumber} / {BuildingNumber}, {Municipality} {PostalCode}";
					break;
				case EKasaLocationType.Other:
					t = "iné " + Description;
					break;
				default:
					break;
			}
			return t;
		}
	}
}
