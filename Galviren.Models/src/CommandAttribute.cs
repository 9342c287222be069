using System;

namespace Galviren
{
	/// <summary>
	/// Atributy pre commandy
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public sealed class CommandAttribute : Attribute
	{
		/// <summary>
		/// One command can carry several idents, since AllowMultiple is true.
		/// </summary>
		private string ident;
		/// <summary>
		/// Konštruktor
		/// </summary>
		public CommandAttribute(string ident)
		{
			this.Ident = ident;
		}
		/// <summary>
		/// Identifikátor ktorý sa použije v skripte pre daný command
		/// </summary>
		public string Ident
		{
			get { return ident; }
			set { ident = value; }
		}
	}
}
