namespace Galviren
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum EKasaSaleMode
	{
		/// <summary>
		/// Pošle a vytlačí účtenku
		/// </summary>
		SendAndPrint = 0,
		/// <summary>
		/// Vytlačí účtenku
		/// </summary>
		Print = 1,
		/// <summary>
		/// Odošle údaj
		/// </summary>
		Send = 2,
	}
}
