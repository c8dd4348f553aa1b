/// <summary>
/// Two guidance modes with fixed values: Simple is 0, Predictive is 1.
/// </summary>
public enum GuidanceType
{
	Simple = 0,
	Predictive = 1
}
