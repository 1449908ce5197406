namespace Quavilor.SecondScreen.MCF
{
    /// <summary>
    /// Failure reason when start discovers fail.
    /// </summary>
    public enum McfFailureReason
    {
        /// <summary>
        /// Unknow error.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Initialization failed.
        /// </summary>
        InitializeFailed,
        /// <summary>
        /// Bluetooth connection failed.
        /// </summary>
        BluetoothConnectionFailed,
    }
}
