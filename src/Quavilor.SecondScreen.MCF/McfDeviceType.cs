namespace Quavilor.SecondScreen.MCF
{
    /// <summary>
    /// Value to identify the type of Quavilor device
    /// </summary>
    public enum McfDeviceType
    {
        /// <summary>
        /// Unknwon
        /// </summary>
        Unknwon = 0,
        /// <summary>
        /// Phone of Quavilor device.
        /// </summary>
        Phone,
        /// <summary>
        /// Tablet of Quavilor device.
        /// </summary>
        Tablet,
        /// <summary>
        /// Watch of Quavilor device. 
        /// When watch scans Second Screen, it returns phone device information.
        /// </summary>
        Watch,
        /// <summary>
        /// TV of Quavilor device.
        /// </summary>
        Tv,
        /// <summary>
        /// PC of Quavilor device.
        /// </summary>
        Pc,
        /// <summary>
        /// Projector of Quavilor device.
        /// </summary>
        Projector,
        /// <summary>
        /// Monitor of Quavilor device.
        /// </summary>
        Monitor,
        /// <summary>
        /// Vehicle of Quavilor device.
        /// </summary>
        Vst,
    }
}
