/// <summary>
/// Pairs a package id with one SwarmResult.
/// </summary>
public class SwarmBaseResult {

	public string PackageId;
	public SwarmResult Result;

	public SwarmBaseResult(string packageId, SwarmResult result) {
		PackageId = packageId;
		Result = result;
	}
}
