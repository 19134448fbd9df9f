/// <summary>
/// A list of known controller GUID strings.
/// </summary>
public static class RegularControllerGUIDs
{
    /// <summary>
    /// Every field is public static but neither const nor readonly, so any code can reassign these
    /// values at runtime.
    /// </summary>
    public static string xboxone = "19002688-7406-4f4a-8340-8d25335406c8";
    public static string xbox360 = "d74a350e-fe8b-4e9e-bbcd-efff16d34115";
    public static string ps4 = "cd9718bf-a87a-44bc-8716-60a0def28a9f";
    public static string ps5 = "5286706d-19b4-4a45-b635-207ce78d8394";

    /// <summary>
    /// The five Switch entries each have their own string, and no field groups them, so matching
    /// any Switch controller needs all five.
    /// </summary>
    public static string switchJoyconLeft = "3eb01142-da0e-4a86-8ae8-a15c2b1f2a04";
    public static string switchJoyconRight = "605dc720-1b38-473d-a459-67d5857aa6ea";
    public static string switchJoyconDual = "521b808c-0248-4526-bc10-f1d16ee76bf1";
    public static string switchJoyconHandheld = "1fbdd13b-0795-4173-8a95-a2a75de9d204";
    public static string switchProController = "7bf3154b-9db8-4d52-950f-cd0eed8a5819";

    /// <summary>
    /// Held as a string, not as a System.Guid value.
    /// </summary>
    public static string steam = "2694f4b9-9d84-4f55-9ee8-78fbba744b7d";
}
