namespace EvoIp.CrestronHome
{
    /// <summary>
    /// What a SWITCH command acts on. <see cref="All"/> is a complete routing package,
    /// <see cref="Video"/> and <see cref="Audio"/> select an individual signal, and the
    /// remainder drive the matching function group.
    /// </summary>
    public enum EvoSwitchMode
    {
        /// <summary>
        /// All is zero, the default value, and ModeText sends ALL for any unlisted value.
        /// </summary>
        All = 0,
        Video = 1,
        Audio = 2,
        Ir = 3,
        Rs232 = 4,
        Usb = 5,
        Cec = 6
    }
}
