/*
 * Drives an input dialog. ResetEditBox shows a message, localizes the button caption, passes the
 * input's label to the OK callback, and wires the OK and default callbacks to the button click.
 * CheckTextLength enables the button only when the typed text is longer than the minimum. Awake
 * runs the check once, and ResetEditBox subscribes it to input changes by method name.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/EditBox Ctrl")]
internal class TM_EditBoxCtrl : TM_SimpleComp
{
	[SerializeField]
	protected UILabel m_vMSG;
	[SerializeField]
	protected GameObject m_vButton;
	[SerializeField]
	protected UIInput m_vInput;
	[SerializeField]
	protected uint m_iInputMinimum;

	/// <summary>
	/// Changing the minimum does not re-run the check; the new value takes effect on the next input
	/// change.
	/// </summary>
	public uint a_MinimumLength
	{
		get
		{
			return this.m_iInputMinimum;
		}
		set
		{
			this.m_iInputMinimum = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		this.CheckTextLength();
	}

	public void ResetEditBox(string strMSG, string strKEY, EventDelegate vEventOk, EventDelegate vEventDefault)
	{
		UILabel uILabel = (!(this.m_vButton == null)) ? this.m_vButton.GetComponentInChildren<UILabel>() : null;
		UILocalize uILocalize = (!(uILabel == null)) ? uILabel.GetComponent<UILocalize>() : null;
		UIEventTrigger uIEventTrigger = (!(this.m_vButton == null)) ? this.m_vButton.GetComponent<UIEventTrigger>() : null;
		UILabel uILabel2 = (!(this.m_vInput == null)) ? this.m_vInput.GetComponentInChildren<UILabel>() : null;
		// If any required piece is missing, nothing is wired, not even the message text.
		if (this.m_vButton == null || uILocalize == null || uIEventTrigger == null || uILabel2 == null)
		{
			return;
		}
		this.m_vMSG.text = strMSG;
		// Overwrites the first parameter slot, so the OK handler receives the input label;
		// vEventOk must already have at least one parameter.
		vEventOk.parameters[0] = new EventDelegate.Parameter(uILabel2);
		base.ResetLocalizeKEY(uILocalize, strKEY);
		// OK is added before the default handler, so on a click it is listed first.
		uIEventTrigger.onClick.Add(vEventOk);
		uIEventTrigger.onClick.Add(vEventDefault);
		this.m_vInput.onChange.Add(base.CreateEventDelegate(this, "CheckTextLength", new object[0]));
	}

	private void CheckTextLength()
	{
		UILabel uILabel = (!(this.m_vInput == null)) ? this.m_vInput.GetComponentInChildren<UILabel>() : null;
		BoxCollider2D boxCollider2D = (!(this.m_vButton == null)) ? this.m_vButton.GetComponent<BoxCollider2D>() : null;
		UISprite uISprite = (!(this.m_vButton == null)) ? this.m_vButton.GetComponent<UISprite>() : null;
		if (uISprite == null || boxCollider2D == null || uILabel == null)
		{
			return;
		}
		// The comparison is strict. With a minimum of 3, "abc" keeps the collider off and the
		// sprite at half alpha, while "abcd" enables it at full alpha.
		boxCollider2D.enabled = ((long)uILabel.text.Length > (long)((ulong)this.m_iInputMinimum));
		uISprite.alpha = (((long)uILabel.text.Length > (long)((ulong)this.m_iInputMinimum)) ? 1f : 0.5f);
	}
}
