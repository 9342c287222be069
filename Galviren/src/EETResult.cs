namespace Galviren
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum CustomerIDType
	{
		/// <summary>
		/// None means no customer identifier is given.
		/// </summary>
		None = 0,
		
		ICO = 1,
		
		DIC = 2,
		
		ICDPH = 3,
		
		Others = 4
	}
	
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum EETSaleMode
	{
		/// <summary>
		/// Posleme a vytlacime uctenku
		/// </summary>
		SendAndPrint = 0,
		/// <summary>
		/// Vytlacime uctenku
		/// </summary>
		Print = 1,
		/// <summary>
		/// Odosleme udaj
		/// </summary>
		Send = 2,
	}
}
