using System;

namespace Galviren
{
    /// <summary>
    /// Class pre configuraciu XML tagu
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public class XmlTagAttribute : Attribute
	{
		/// <summary>
		/// AllowMultiple is true, so one target can carry several tags; Priority is there to rank
		/// them.
		/// </summary>
		public XmlTagAttribute(string xmlTag, int priority)
		{
			XmlTag = xmlTag;
			// Priority carries no range check; its meaning is left to the reader of the attribute.
			Priority = priority;
		}

		/// <summary>
		/// Nazov XML tagu
		/// </summary>
		public string XmlTag { get; set; }

		/// <summary>
		/// Priorita
		/// </summary>
		public int Priority { get; set; }
	}
}
