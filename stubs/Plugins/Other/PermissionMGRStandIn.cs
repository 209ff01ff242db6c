// Stand-in for the Java plug-in com.bramerex.travialib.PermissionMGR (Android run-time permissions; not its code):
// the device grants what is asked, and the plug-in answers with the granted message to the caller's object.
using UnityEngine;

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
		string strOBJ = vArgs[0] as string;
		string strGranted = vArgs[1] as string;
		PluginStandIns.Post(() =>
		{
			GameObject vOBJ = GameObject.Find(strOBJ);
			if (vOBJ != null)
			{
				vOBJ.SendMessage(strGranted);
			}
		});
		return null;
	}
}
