/*
 * Shows a billboard chat bubble with either an NPC line or a player chat message. An NPC line is
 * looked up as a localization key when one exists and is otherwise shown as literal text. A player
 * message takes its font color from the chat group. Empty input hides the bubble, and every shown
 * message restarts the display timer. Start runs the base setup and CleanupBundle, then registers
 * the inherited transforms from the first collection with a true flag and from the second with
 * false.
 */
using M4NetCommon;
using UnityEngine;

[AddComponentMenu("TMComponent/Dynamic speech bubble Ctrl")]
public class TM_DynamicSpeechBubbleCtrl : TM_BillboardCtrl
{
	[SerializeField]
	protected TM_TimerCtrl m_vShowChattingTime;
	[SerializeField]
	protected GameObject m_vChatOBJ;
	[SerializeField]
	protected Color[] m_vFontColors;
	[SerializeField]
	protected UILabel m_vChatLabel;
	[SerializeField]
	protected EventDelegate m_vDeleteDelegate;

	protected override void Start()
	{
		base.Start();
		this.CleanupBundle();
		foreach (Transform current in this.m_vTransform1)
		{
			this.EntryTranform(current, true);
		}
		foreach (Transform current2 in this.m_vTransform2)
		{
			this.EntryTranform(current2, false);
		}
	}

	public void SetSpeechNPC(string strSpeeshKEY)
	{
		if (string.IsNullOrEmpty(strSpeeshKEY))
		{
			if (this.m_vChatOBJ)
			{
				this.m_vChatOBJ.SetActive(false);
			}
			return;
		}
		if (this.m_vChatOBJ)
		{
			this.m_vChatOBJ.SetActive(true);
		}
		if (this.m_vChatLabel)
		{
			// A known localization key is routed through a UILocalize component, which is added on
			// first use, so the text follows language changes. Any other string is written to the
			// label as is.
			if (Localization.Exists(strSpeeshKEY))
			{
				UILocalize uILocalize = this.m_vChatLabel.gameObject.GetComponent<UILocalize>();
				if (uILocalize == null)
				{
					uILocalize = this.m_vChatLabel.gameObject.AddComponent<UILocalize>();
				}
				base.ResetLocalizeKEY(uILocalize, strSpeeshKEY);
			}
			else
			{
				this.m_vChatLabel.text = strSpeeshKEY;
			}
		}
		if (this.m_vShowChattingTime)
		{
			this.m_vShowChattingTime.ResetTimer();
		}
	}

	public void SetSpeeshBubble(string strSpeesh, GROUP_TYPE eChatType, SHOW_TYPE eShowOff)
	{
		if (string.IsNullOrEmpty(strSpeesh) || eChatType == GROUP_TYPE.COUNT)
		{
			if (this.m_vChatOBJ)
			{
				this.m_vChatOBJ.SetActive(false);
			}
			return;
		}
		GROUP_TYPE gROUP_TYPE = eChatType;
		// GAME_ROOM messages with SHOW_TYPE.Item return here without showing or hiding the bubble,
		// so whatever the bubble showed before stays up. Other groups fall through to display.
		if (gROUP_TYPE != GROUP_TYPE.GAME_ROOM)
		{
			if (gROUP_TYPE == GROUP_TYPE.COUNT)
			{
				return;
			}
		}
		else if (eShowOff == SHOW_TYPE.Item)
		{
			return;
		}
		if (this.m_vChatOBJ)
		{
			this.m_vChatOBJ.SetActive(true);
		}
		if (this.m_vChatLabel)
		{
			this.m_vChatLabel.text = strSpeesh;
			int num;
			// The color index is the group's enum value, so m_vFontColors needs an entry for every
			// group value that reaches this point.
			if (eChatType == GROUP_TYPE.COUNT && eShowOff == SHOW_TYPE.None)
			{
				num = (int)eChatType + 1;
			}
			else
			{
				num = (int)eChatType;
			}
			this.m_vChatLabel.color = this.m_vFontColors[num];
			// The first ProcessText lets the label resize to fit the new text. The second pass
			// then clamps the content to that size.
			this.m_vChatLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
			this.m_vChatLabel.ProcessText();
			this.m_vChatLabel.overflowMethod = UILabel.Overflow.ClampContent;
			this.m_vChatLabel.ProcessText();
		}
		if (this.m_vShowChattingTime)
		{
			this.m_vShowChattingTime.ResetTimer();
		}
	}

	public void ResetChattingLabel()
	{
		// Requires m_vChatLabel to be assigned, because it is not null-checked here.
		this.m_vChatLabel.text = string.Empty;
	}

	public void ExeuteDeleteDelegate()
	{
		base.ExecDelegate(this.m_vDeleteDelegate);
	}
}
