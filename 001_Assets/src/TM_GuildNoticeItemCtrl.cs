/*
 * Shows one guild notice row; a missing notice or delete callback destroys the row. Otherwise the
 * notice and callback are kept. The delete button is shown to the guild owner or to the notice's
 * author, and the type, title, writer, age and body labels are filled. Deleting goes through a
 * confirmation box whose OK entry runs the stored callback.
 */
using System;
using UnityEngine;

[AddComponentMenu("TMComponent/Guild Notice item Ctrl")]
public class TM_GuildNoticeItemCtrl : TM_SimpleComp
{
	protected enum TM_ItemLabel
	{
		type = 0,
		title = 1,
		writer = 2,
		time = 3,
		body = 4
	}

	protected EventDelegate m_vNoticeDeleteNotify;

	protected TM_GuildNotice m_vNoticeData;

	/// <summary>
	/// Indexed by the notice type value, so only types 0 and 1 have a key here.
	/// </summary>
	private string[] m_strTypeKEYs = new string[2]
	{
		"text_key_ui_guildnotice_type001",
		"text_key_ui_guildnotice_type002"
	};

	[SerializeField]
	protected GameObject m_vCloseBtn;

	[SerializeField]
	protected UILabel[] m_vLABELs;

	public TM_GuildNotice a_vNoticeDATA
	{
		get
		{
			return m_vNoticeData;
		}
	}

	public void ResetNotice(TM_GuildNotice vNoticeData, EventDelegate vNoticeDeleteNotify)
	{
		if (vNoticeData == null || vNoticeDeleteNotify == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(base.gameObject);
			return;
		}
		m_vNoticeDeleteNotify = vNoticeDeleteNotify;
		m_vNoticeData = vNoticeData;
		switch (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo.a_ePosition)
		{
		case TM_GuildMemberPositionType.owner:
			m_vCloseBtn.SetActive(true);
			break;
		default:
			m_vCloseBtn.SetActive(m_vNoticeData.a_lAccNo == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO);
			break;
		}
		ResetTitle();
		ResetBody();
	}

	private void ResetTitle()
	{
		if (m_vNoticeData != null)
		{
			ResetLocalizeKEY(GetLabel(TM_ItemLabel.type).GetComponent<UILocalize>(), m_strTypeKEYs[(int)m_vNoticeData.a_eType]);
			ResetFormatKEY(GetLabel(TM_ItemLabel.title), "text_key_ui_format_val", m_vNoticeData.a_strTitle);
			ResetFormatKEY(GetLabel(TM_ItemLabel.writer), "text_key_ui_format_val", m_vNoticeData.a_strWriterName);
			// Age uses the largest nonzero unit, so 5400 seconds gives Hours 1. Under a minute
			// uses the shared under-a-minute key.
			TimeSpan timeSpan = TimeSpan.FromSeconds(m_vNoticeData.a_iWriteSecond);
			if (timeSpan.Days > 0)
			{
				ResetFormatKEY(GetLabel(TM_ItemLabel.time), "text_key_ui_format_before_of_day", timeSpan.Days);
			}
			else if (timeSpan.Hours > 0)
			{
				ResetFormatKEY(GetLabel(TM_ItemLabel.time), "text_key_ui_format_before_of_hour", timeSpan.Hours);
			}
			else if (timeSpan.Minutes > 0)
			{
				ResetFormatKEY(GetLabel(TM_ItemLabel.time), "text_key_ui_format_before_of_minute", timeSpan.Minutes);
			}
			else if (timeSpan.Minutes <= 0)
			{
				ResetFormatKEY(GetLabel(TM_ItemLabel.time), "text_key_minute_under");
			}
		}
	}

	private void ResetBody()
	{
		if (m_vNoticeData != null)
		{
			ResetFormatKEY(GetLabel(TM_ItemLabel.body), "text_key_ui_format_val", m_vNoticeData.a_strBody);
		}
	}

	public void OnDeleteNotice()
	{
		// The notice title is the argument to the localized confirmation format.
		string text = string.Format(Localization.Get("text_key_ui_guildnotice_delete_format"), m_vNoticeData.a_strTitle);
		TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.TwoButton, text, new string[2]
		{
			"text_key_ui_ok",
			"text_key_ui_cancel"
		}, new EventDelegate[2][]
		{
			new EventDelegate[1]
			{
				CreateEventDelegate(this, "DoDeleteNotice")
			},
			null
		}, false);
	}

	private void DoDeleteNotice()
	{
		ExecDelegate(m_vNoticeDeleteNotify);
	}

	/// <summary>
	/// Looks up labels by enum position. Returns null when the array is missing or the enum value
	/// is past its end, for example body (4) with only four labels.
	/// </summary>
	protected UILabel GetLabel(TM_ItemLabel eTYPE)
	{
		return (m_vLABELs == null || (int)eTYPE >= m_vLABELs.Length) ? null : m_vLABELs[(int)eTYPE];
	}
}
