namespace Galviren;

/// <summary>
/// The number is the location format code. 0 is the default of an unset field, so an unset value
/// reads as GPS.
/// </summary>
public enum EKasaLocationType
{
	GPS = 0,   // Adresa odberného miesta v tvare GPS súradníc
	Adress = 1, // Adresa odberného miesta
	Other = 2  // Identifikátor odberného miesta pre typ Adresa
}
