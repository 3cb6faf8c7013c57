/// <summary>
/// Describes the various end cone types of a Tube.
/// </summary>
public enum ConeType
{
	/// <summary>
	/// Plain is 0, so a cone type that is never set is Plain.
	/// </summary>
	Plain,
	RedStripe,
	Heart,
	Lightning,
	Star,
	PolkaDot
}
