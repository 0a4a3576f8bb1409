// Stands in for the analytics plug-in's Android bridge (LA_ProxyPool): each native call is recorded
// in PluginHost.Requests as "class.method(args)".
public static class LA_ProxyPool {

	public static void CallStatic(string className, string methodName, params object[] args) {
		PluginHost.Record(className + "." + methodName, args);
	}
}
