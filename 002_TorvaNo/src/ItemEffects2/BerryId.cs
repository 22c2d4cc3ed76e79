/*
 * Holds berry display names as public string constants; each value is the field name followed by "
 * Berry".
 */
namespace ItemEffects2
{
    /// <summary>
    /// Berry names handed to the berry item scripts, which show them in their messages.
    /// </summary>
    public static class BerryId
    {
        /// <summary>
        /// Because these are const, each caller gets its own copy of the value at compile time, so
        /// a renamed berry reaches other assemblies only after they are rebuilt.
        /// </summary>
        public const string Cheri = "Cheri Berry", Chesto = "Chesto Berry", Pecha = "Pecha Berry", Rawst = "Rawst Berry";
        public const string Aspear = "Aspear Berry", Persim = "Persim Berry", Lum = "Lum Berry";
        public const string Figy = "Figy Berry", Wiki = "Wiki Berry", Mago = "Mago Berry", Aguav = "Aguav Berry", Iapapa = "Iapapa Berry";
        public const string Liechi = "Liechi Berry", Ganlon = "Ganlon Berry", Salac = "Salac Berry", Petaya = "Petaya Berry", Apicot = "Apicot Berry";
        public const string Occa = "Occa Berry", Passho = "Passho Berry", Wacan = "Wacan Berry", Rindo = "Rindo Berry", Yache = "Yache Berry";
        public const string Chople = "Chople Berry", Kebia = "Kebia Berry", Shuca = "Shuca Berry", Coba = "Coba Berry", Payapa = "Payapa Berry";
        public const string Tanga = "Tanga Berry", Charti = "Charti Berry", Kasib = "Kasib Berry", Haban = "Haban Berry", Colbur = "Colbur Berry";
        /// <summary>
        /// Each line declares several constants at once; how they are grouped on lines is only
        /// layout and does not change any value.
        /// </summary>
        public const string Babiri = "Babiri Berry", Chilan = "Chilan Berry", Roseli = "Roseli Berry";
    }
}
