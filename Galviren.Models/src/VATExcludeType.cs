namespace Galviren
{
    /// <summary>
    /// Typ vylucenovania dokladu z DPH.
    /// </summary>
    public enum VATExcludeType
    {
        /// <summary>
        /// Nevyluujuci.
        /// </summary>
        None = 0,
        /// <summary>
        /// Oslobodenie od dane podla § 43, 44 zakona.
        /// </summary>
        PDP = 1,
        /// <summary>
        /// OOD is 2, between PDP and CK. Only the number is stored, so the order of the values must
        /// stay fixed.
        /// </summary>
        OOD = 2,
        /// <summary>
        /// Cestovna kancelaria.
        /// </summary>
        CK = 3,
        /// <summary>
        /// Individualne vymerana dan z hotelovych sluzieb.
        /// </summary>
        PT = 4,
        /// <summary>
        /// Obrat podnikatela s obratom do 1 mil. Sk. § 34.
        /// </summary>
        UD = 5,
        /// <summary>
        /// Zvlastny postup zdaňovania podla prijímateľa plnenia § 6 zákona.
        /// </summary>
        ZPS = 6
    }
}
