namespace Wytchwood
{
    // How a counter is compared with a target value (PlayerBarkTriggerVolume).
    public enum ComparisonType
    {
        EqualTo,
        GreaterThan,
        LessThan
    }
}
