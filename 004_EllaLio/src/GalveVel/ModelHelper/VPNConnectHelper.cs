namespace GalveVel.ModelHelper
{
    /// <summary>
    /// What a connect request carries to the encrypted browsing view: the activation key, the
    /// stored network state ("4" connected, "0" not) and the endpoint's IP.
    /// </summary>
    public class VPNConnectHelper
    {
        public string ActivationKey { get; set; }
        public string VpnNetworkState { get; set; }
        public string VPNEndpointIP { get; set; }
    }
}
