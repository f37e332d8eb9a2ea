/*
 * The Wi-Fi security of an access point as the soft-AP setup protocol numbers it.
 */
namespace Particle.Setup.Models
{
    public enum SecurityType
    {
        Open = 0,
        WEP_PSK = 0x00000001,
        WEP_SHARED = 0x00008001,
        WPA_TKIP_PSK = 0x00200002,
        WPA_AES_PSK = 0x00200004,
        WPA2_AES_PSK = 0x00400004,
        WPA2_TKIP_PSK = 0x00400002,
        WPA2_MIXED_PSK = 0x00400006
    }

    public enum SoftAPSetupResult
    {
    }
}
