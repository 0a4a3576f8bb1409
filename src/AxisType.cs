/// <summary>
/// An enum with no members, so only its default zero value exists.
/// </summary>
public enum AxisType
{
}
