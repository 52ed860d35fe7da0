namespace DRAROTEC.SMS.Data
{
    /// <summary>
    /// Indica i provider e gli ambienti per la connessione e il login all' Application DataBase.
    /// Questa classe espone valori fissi (non traducibili).
    /// </summary>
    public enum DbLogIn
    {
        /// <summary>
        /// Explicit values fix each member's integer, so inserting or reordering members does not
        /// renumber existing ones.
        /// </summary>
        SystemAdministrator = 0,
        DefaultLogInOltreDb = 1,
        AsIsOrDefaultLogInOltreDbOrSystemAdministrator = 2,
        AsIs = 3,
        /// <summary>
        /// Modalita' mutua esclusione in MS-Access
        /// </summary>
        MSAccessModeShareExclusive = 4,
        /// <summary>
        /// Modalita' Read/Write su DB MS-Access 
        /// </summary>
        MSAccessModeReadWrite = 5,
    }

}// namespace DRAROTEC.SMS.Data
