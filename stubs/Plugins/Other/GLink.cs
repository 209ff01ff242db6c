// Stand-in for the GLink SDK (Naver Cafe community widget; not its code): there is no community page here,
// so opening one only writes to the log; the widget is never shown.
using UnityEngine;

public class GLink
{
	static readonly GLink s_vInstance = new GLink();

	public static GLink sharedInstance() { return s_vInstance; }

	public void setShowWidgetWhenUnloadSDK(bool bShow) { }
	public void stopWidget() { }
	public void executeHome() { Open("home"); }
	public void executeNotice() { Open("notice"); }
	public void executeEvent() { Open("event"); }
	public void executeMenu() { Open("menu"); }

	void Open(string strPage) { Debug.Log("GLink: community page '" + strPage + "' is not available"); }
}
