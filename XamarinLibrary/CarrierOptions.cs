namespace XamarinLibrary
{
    /// <summary>
    /// The mobile operator the phone is on, as the platform reports it; empty when unknown.
    /// </summary>
    public class CarrierOptions
    {
        /// <summary>Name of the network operator, such as "MegaFon".</summary>
        public string OperatorName = string.Empty;

        /// <summary>Network operator code: MCC followed by MNC, such as "25002".</summary>
        public string OperatorCode = string.Empty;

        /// <summary>ISO country code of the network, such as "ru".</summary>
        public string CountryIso = string.Empty;

        /// <summary>Name of the operator that issued the SIM card.</summary>
        public string SimOperatorName = string.Empty;

        public bool IsRoaming;

        public override string ToString()
        {
            return $"OperatorName={OperatorName}; OperatorCode={OperatorCode}; CountryIso={CountryIso}; SimOperatorName={SimOperatorName}; IsRoaming={IsRoaming}";
        }
    }
}
