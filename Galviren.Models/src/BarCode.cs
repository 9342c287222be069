using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace Galviren
{
    /// <summary>
    /// Klasa pre definíciu čiarového kodu
    /// </summary>
    [ComVisible(false)]
    public class BarCode
    {
        /// <summary>
        /// Text, ktorý bude zakódovaný do čiarového kodu
        /// </summary>
        [JsonProperty("kod")]
        public string Code { get; set; }

        /// <summary>
        /// Typ čiarového kodu
        /// </summary>
        [JsonProperty("typ")]
        public BarCodeType CodeType { get; set; }

        /// <summary>
        /// Šírka čiarového kodu.
        /// Hodnota je definovaná FPtlačiarňou(počnúc 0 - najmenšou hodnotou šírky), ktorej konkrétna hodnota je závislá od vlastností konkrétneho modelu.
        /// Ak nie je definovaná, platí posledná použitá hodnota alebo sa platí hodnota defaultná, definovaná FPtlačiarňou.Je to hodnota modulo(počet_modulov_v_1_pixeli).Majte na zreteli, že pri 203 Dpi je 1 bit (modul) cca 0,125mm, čo je 8 bodov na mm.Čo sú pri kódovaní 2D čiarových kódov cca 2 riadky(QR do 2) na mm.Viz kapitola 16.2.7 STAR prog.man.
        /// </summary>
        [JsonProperty("sirkaIndex")]
        public int? WidthIndex { get; set; }

        /// <summary>
        /// Výška čiarového kodu: Výška v bodoch.
        /// Ak nie je definovaná, platí posledná použitá hodnota alebo sa platí hodnota defaultná, definovaná FPtlačiarňou
        /// </summary>
        [JsonProperty("vyskaIndex")]
        public int? Height { get; set; }

        /// <summary>
        /// Pozícia text kódu voči čiarovému kodu. Platí iba pre jednorozmerné kody (UPCA, EAN8, CODE93, NW7atď) 
        /// </summary>
        [JsonProperty("pozicia")]
        public BarCodeStringPosition CodeStringPosition { get; set; }

        /// <summary> 
        /// Text pred kódom, platí iba pre 2Dkody </summary> 
        [JsonProperty("textPred")]
        public string TextBefore { get; set; }

        /// <summary> 
        /// Text za kodom, platí iba pre 2Dkody 
        /// </summary>
        [JsonProperty("textZa")]
        public string TextAfter { get; set; }

        /// <summary> 
        /// Uroven korekcie pre QR kody </summary>
        [JsonProperty("errQR")]
        public char? ErrCorrection { get; set; }

        /// <summary> 
        /// Zarovnanie
        /// </summary>
        [JsonProperty("zarovnanie")]
        public BarCodeJustification CodeJustification { get; set; }
	}
}
