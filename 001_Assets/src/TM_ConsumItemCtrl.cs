/*
 * A selectable consumable slot priced in gold. ResetConsum binds it to a prepare screen, shows the
 * price with commas and disables clicks when the account's gold is below the price. Reserve
 * toggles the selection only when the slot is bound and the price is affordable.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/ConsumItem Ctrl")]
public class TM_ConsumItemCtrl : TM_SimpleComp
{
	protected enum TM_Consum
	{
		None = -1,
		
		Health = 0,
		Attck,
		Defense,
	}

	protected TM_StagePrepareCtrl m_vParent;

	[SerializeField] protected UILabel m_vPay;
	[SerializeField] protected int m_iPay;
	[SerializeField] protected UISprite m_vSelectMark;
	[SerializeField] protected UISprite m_vButton;
	[SerializeField] protected BoxCollider2D m_vCollider;
	[SerializeField] protected TM_Consum m_eUseConsum = TM_Consum.None;

	protected TM_AccountCtrl a_vAccountCtrl { get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl; } }

	public bool isUse
	{
		get
		{
			// The selection lives only in the mark's active state, so the mark must be assigned
			// before isUse is read or set.
			return m_vSelectMark.gameObject.activeSelf;
		}

		set
		{
			m_vSelectMark.gameObject.SetActive(value);
		}
	}

	public int Pay
	{
		get
		{
			return m_iPay;
		}
	}

	public void ResetConsum(TM_StagePrepareCtrl vParent)
	{
		m_vParent = vParent;
		m_vPay.text = InsertComma(m_iPay.ToString());
		isUse = false;

		m_vCollider.enabled = a_vAccountCtrl.a_lGold < m_iPay ? false : true;
	}
	
	protected void Reserve()
	{
		if(m_vParent == null)
		{
			return;
		}
		
		if(a_vAccountCtrl.a_lGold < m_iPay)
		{
			return;
		}

		isUse = !isUse;
	}

	public void Release()
	{
		isUse = false;
	}
}
