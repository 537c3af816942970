/// <summary>
/// Shared by the ad components. Debug builds add this test device to their ad requests.
/// </summary>
public class AdCommon
{
    // A placeholder id: put the test phone's AdMob device id here.
    public static string DeviceIdForAdmob = "00000000000000000000000000000000";
}
