// Stand-in for the Java plug-in com.bramerex.travialib.GoogleAuth (Google sign-in; not its code): it signs the
// local account in and answers, as the plug-in does, with messages to the account manager's object.
public static class GoogleAuthStandIn
{
	public const string m_strJavaClassName = "com.bramerex.travialib.GoogleAuth";
	public const string m_strTargetOBJ = "TM_AccountMGR";

	// ExecCMD(appID, command): 0 sign in, 1 sign out, 2 revoke.
	public static object Call(string strMethod, object[] vArgs)
	{
		if (strMethod != "ExecCMD" || vArgs == null || vArgs.Length < 2)
		{
			return null;
		}
		int iCMD = System.Convert.ToInt32(vArgs[1]);
		switch (iCMD)
		{
			case 0: PluginStandIns.Send(m_strTargetOBJ, "onSigninSuccess", PluginStandIns.a_strLocalUser); break;
			case 1: PluginStandIns.Send(m_strTargetOBJ, "onSignout", ""); break;
			case 2: PluginStandIns.Send(m_strTargetOBJ, "onRevoke", ""); break;
		}
		return null;
	}
}
