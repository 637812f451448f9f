/// <summary>
/// Three line kinds: Normal, Booster and Bouncer.
/// </summary>
public enum LineTypeName
{
	Normal,
	Booster,
	Bouncer
}
