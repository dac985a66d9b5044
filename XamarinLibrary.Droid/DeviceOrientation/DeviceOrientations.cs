namespace XamarinLibrary.DeviceOrientation
{
    /// <summary>
    /// Portrait is first, so a field of this type starts as Portrait.
    /// </summary>
    public enum DeviceOrientations
    {
        Portrait,
        Landscape
    }
}
