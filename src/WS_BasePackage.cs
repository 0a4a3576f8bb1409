/// <summary>
/// The packages of this game go to its server through CN_WebServer.
/// </summary>
public abstract class WS_BasePackage : CN_BasePackage {

	public WS_BasePackage(string id) : base(id) {
	}
}
