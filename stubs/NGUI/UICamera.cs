// A small replacement for the NGUI UI kit, written for this project (not NGUI's code): UICamera, which hands touches to the touched objects as messages.
using UnityEngine;

// Touches reach objects as messages (OnPress(bool), OnClick(), OnDrag(Vector2), OnHover(bool), OnSelect(bool)),
// sent with Notify or the engine's SendMessage; the static members hold what the last touch set.
public class UICamera : MonoBehaviour
{
	public static int currentTouchID = -1;
	public static Vector3 lastWorldPosition = Vector3.zero;

	static int mNotifying = 0;

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (mNotifying > 10 || !NGUITools.GetActive(go)) return;
		++mNotifying;
		try
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		finally { --mNotifying; }
	}
}
