/*
 * Holds feature switches and logging options that are read from and written to JSON through
 * Newtonsoft attributes, each property mapped to a key with its own name. The properties simply
 * store and return a value in a backing field or auto-property.
 */
#pragma warning disable CS8604
using Newtonsoft.Json;
using Galviren.Core;
using System.ComponentModel;

namespace Galviren
{
	public class ConfigEmbedded
	{
		/// <summary>
		/// These true initializers are what give a new instance, or one whose JSON omits the key,
		/// the values the DefaultValue attributes declare; the attribute alone does not set the
		/// field.
		/// </summary>
		private bool tryIcon = true;
		private bool automaticPortControl = true;
		private bool balloonEnabled;
		private bool allowUserFunctions = true;
		private bool allowReports;
		private bool allowChangeAppDataFolder;
		private bool keepSerialPortOpen = true;

		[JsonProperty("TryIcon")]
		[DefaultValue(true)]
		public bool TryIcon
		{
			get { return tryIcon; }
			set { tryIcon = value; }
		}
		[JsonProperty("BalloonEnabled")]
		[DefaultValue(false)]
		public bool BalloonEnabled
		{
			get { return balloonEnabled; }
			set { balloonEnabled = value; }
		}
		[JsonProperty("AutomaticPortControl")]
		[DefaultValue(true)]
		public bool AutomaticPortControl
		{
			get { return automaticPortControl; }
			set { automaticPortControl = value; }
		}
		[JsonProperty("AllowReports")]
		[DefaultValue(false)]
		public bool AllowReports
		{
			get { return allowReports; }
			set { allowReports = value; }
		}
		[JsonProperty("AllowUserFunctions")]
		[DefaultValue(true)]
		public bool AllowUserFunctions
		{
			get { return allowUserFunctions; }
			set { allowUserFunctions = value; }
		}
		[JsonProperty("AllowChangeAppDataFolder")]
		[DefaultValue(false)]
		public bool AllowChangeAppDataFolder
		{
			get { return false; }
			set { allowChangeAppDataFolder = value; }
		}
		[JsonProperty("AppDataFolderPath")]
		[DefaultValue(false)]
		public string AppDataFolderPath { get; set; }
		[JsonProperty("KeepSerialPortOpen")]
		[DefaultValue(true)]
		public bool KeepSerialPortOpen
		{
			get { return keepSerialPortOpen; }
			set { keepSerialPortOpen = value; }
		}
		/// <summary>
		/// Auto-properties start as false by language default, which already matches their
		/// DefaultValue(false) attributes.
		/// </summary>
		[JsonProperty("LogTemp")]
		[DefaultValue(false)]
		public bool LogTemp { get; set; }
		[JsonProperty("LogBills")]
		[DefaultValue(false)]
		public bool LogBills { get; set; }
		[JsonProperty("LogAllCommands")]
		[DefaultValue(false)]
		public bool LogAllCommands { get; set; }
		[JsonProperty("PrintCopyLastBillAuto")]
		[DefaultValue(false)]
		public bool PrintCopyLastBillAuto { get; set; }
		[JsonProperty("OpenDrawerBeforeSale")]
		[DefaultValue(false)]
		public bool OpenDrawerBeforeSale { get; set; }
		/// <summary>
		/// Null means no value was configured, which is different from zero, so callers must check
		/// HasValue before using it as a wait in milliseconds.
		/// </summary>
		[JsonProperty("DefaultPerTaskMaxWaitingMillisecons")]
		[DefaultValue(null)]
		public int? DefaultPerTaskMaxWaitingMillisecons { get; set; }
	}
}
