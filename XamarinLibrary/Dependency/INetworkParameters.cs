namespace XamarinLibrary.Dependency
{
    public interface INetworkParameters
    {
        /// <summary>The mobile operator the phone uses now.</summary>
        CarrierOptions GetCarrierOptions();
    }
}
