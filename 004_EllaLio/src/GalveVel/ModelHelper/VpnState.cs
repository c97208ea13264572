namespace GalveVel.ModelHelper
{
    /// <summary>
    /// The VPN engine's network state as stored in the config (VpnNetworkState): 4 is a
    /// connection that is up.
    /// </summary>
    public enum VpnState
    {
        latched = 4
    }
}
