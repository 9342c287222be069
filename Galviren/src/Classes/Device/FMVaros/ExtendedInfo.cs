using System.Runtime.InteropServices;

namespace Galviren.Classes.Device.FMVaros {
	/// <summary>
	/// Informace vrácené z FM metodou Get_ExtendedInfo
	/// </summary>
	[ComVisible(false)]
	public class ExtendedInfo {
		/// <summary>
		/// Výrobní číslo paměti
		/// </summary>
		private string memorySN;
		/// <summary>
		/// Typ termotiskárny
		/// </summary>
		private string printerType;
		/// <summary>
		/// Stav termotiskárny
		/// </summary>
		private string printerState;
		/// <summary>
		/// Tiskárna je obsazená
		/// </summary>
		private bool printerBusy;
		/// <summary>
		/// Tiskárna je bez papíru, pokud je PE a ACK false, tiskárna není připojena
		/// </summary>
		private bool printerPE;
		/// <summary>
		/// Tiskárna je připojena, pokud je PE a ACK false, tiskárna není připojena
		/// </summary>
		private bool printerACK;
		/// <summary>
		/// Tiskárna je v pořádku
		/// </summary>
		private bool printerOk;
		/// <summary>
		/// Účtenka je otevřená a je možno datovat položky účtenky
		/// </summary>
		private bool saleInProgress;
		/// <summary>
		/// Pokladna je v testovacím režimu
		/// </summary>
		private bool testMode;
		/// <summary>
		/// Pokladna je aktivní
		/// </summary>
		private bool fmActive;
		/// <summary>
		/// U/2 Displej v režimu interního displeje (transparentni komunikace s displejem je zakázána)
		/// </summary>
		private bool displayDtr;
		/// <summary>
		/// U/5 Počet zbývajících bloků pro zápis denního reportu
		/// </summary>
		private int countRestDayReport;
		/// <summary>
		/// Počet zbývajících účtenek pro uložení do FM (počet záznamů)
		/// </summary>
		private int countRestBills;

		/// <summary>
		/// Plain holder with no validation: every field starts at its default (null strings, false
		/// flags, zero counts) until the caller fills it from the fiscal memory reply.
		/// </summary>
		public ExtendedInfo() { }

		public string MemorySN { get => memorySN; set => memorySN = value; }
		public string PrinterType { get => printerType; set => printerType = value; }
		public string PrinterState { get => printerState; set => printerState = value; }
		public bool PrinterBusy { get => printerBusy; set => printerBusy = value; }
		/// <summary>
		/// PrinterPE and PrinterACK are read together: when both are false the printer is not
		/// connected, so a false PE alone does not mean paper is present.
		/// </summary>
		public bool PrinterPE { get => printerPE; set => printerPE = value; }
		/// <summary>
		/// Keep this flag paired with PrinterPE; checking connection needs both values.
		/// </summary>
		public bool PrinterACK { get => printerACK; set => printerACK = value; }
		public bool PrinterOk { get => printerOk; set => printerOk = value; }
		public bool SaleInProgress { get => saleInProgress; set => saleInProgress = value; }
		public bool TestMode { get => testMode; set => testMode = value; }
		public bool FMActive { get => fmActive; set => fmActive = value; }
		public bool DisplayDtr { get => displayDtr; set => displayDtr = value; }
		/// <summary>
		/// Counts are stored as given; nothing here stops negative values or checks them against
		/// CountRestBills.
		/// </summary>
		public int CountRestDayReport { get => countRestDayReport; set => countRestDayReport = value; }
		/// <summary>
		/// Zero means no record capacity remains in the fiscal memory, as the field comment defines
		/// it.
		/// </summary>
		public int CountRestBills { get => countRestBills; set => countRestBills = value; }
	}
}
