namespace Wytchwood
{
	// The start state a SceneTesting object may apply when usePreset is set.
	public enum StartPreset
	{
		Default
	}
}
