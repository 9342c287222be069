namespace Galviren
{
	/// <summary>
	/// Režim odstrihnutia účenky
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public enum BillCutMode
	{
		/// <summary>
		/// Undefined means no mode was set; NoAction leaves the paper as it is.
		/// </summary>
		Undefined = 0,

		Rolled = 1,

		/// <summary>
		/// Odstrihne pásku. 
		/// </summary>
		Cut = 2,

		CutAndRolled = 3,

		NoAction = 4
	}
}
