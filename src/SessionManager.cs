/*
 * Static holder for the current session id, which stays at UNDEFINED_SESSION (-1) until
 * SetSessionId is called.
 */
using SA.WindowsDevicePlugin;

public class SessionManager 
{
	public const int UNDEFINED_SESSION = -1;
	static int _SessionId = UNDEFINED_SESSION;

	public static void SetSessionId(int sessionId) 
	{
		_SessionId = sessionId;
	}

	public static int SessionId {
		get {
			return _SessionId;
		}
	}

	public static bool SessionUndefined 
	{
		get 
		{
			return SessionId == UNDEFINED_SESSION;
		}
	}
}
