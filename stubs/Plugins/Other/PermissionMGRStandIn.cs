// Stand-in for the Java plug-in com.bramerex.travialib.PermissionMGR (Android run-time permissions; not its code):
// the device grants what is asked, and the plug-in answers with the granted message to the caller's object.
public static class PermissionMGRStandIn
{
	public const string m_strJavaClassName = "com.bramerex.travialib.PermissionMGR";

	// hasPermission / requestPermission(gameObject name, granted function, denied function, permissions)
	public static object Call(string strMethod, object[] vArgs)
	{
		if ((strMethod != "hasPermission" && strMethod != "requestPermission") || vArgs == null || vArgs.Length < 2)
		{
			return null;
		}
		PluginStandIns.Send(vArgs[0] as string, vArgs[1] as string, null);
		return null;
	}
}
