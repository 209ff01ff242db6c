using UnityEngine;

[AddComponentMenu("TMComponent/Guild symbol item Ctrl")]
public class TM_GuildSymbolItemCtrl 
	: TM_SimpleComp
{
	protected EventDelegate			m_vSelectDelegate;

	[SerializeField]
	protected UISprite				m_vSprite;
	[SerializeField]
	protected UISprite				m_vColor;

	public void
		ResetITEM(TM_GuildSymbolPartType ePart, TM_ChartData vData, bool bSelect, EventDelegate vSelectDelegate)
	{
		m_vSelectDelegate = vSelectDelegate;

		switch(ePart)
		{
		case TM_GuildSymbolPartType.Mark:
			m_vColor.gameObject.SetActive(false);
			m_vSprite.gameObject.SetActive(true);

			m_vSprite.spriteName = (vData as TM_GuildSymbolMarkData).a_strMarkSpriteName;
			if(null != m_vSelectDelegate)
			{
				m_vSelectDelegate.parameters[1] = new EventDelegate.Parameter(m_vSprite.spriteName);
			}
			break;
		case TM_GuildSymbolPartType.Frame:
			m_vColor.gameObject.SetActive(false);
			m_vSprite.gameObject.SetActive(true);
				
			m_vSprite.spriteName = (vData as TM_GuildSymbolFrameData).a_strFrameSpriteName;
			if(null != m_vSelectDelegate)
			{
				m_vSelectDelegate.parameters[1] = new EventDelegate.Parameter(m_vSprite.spriteName);
			}
			break;
		case TM_GuildSymbolPartType.Mark_color:
		case TM_GuildSymbolPartType.Frame_color:
			m_vColor.gameObject.SetActive(true);
			m_vSprite.gameObject.SetActive(false);

			m_vColor.color = (vData as TM_GuildSymbolColorData).a_vColor;
			Color32 vRGBA = (Color32)m_vColor.color;

			if(null != m_vSelectDelegate)
			{
				m_vSelectDelegate.parameters[1] = new EventDelegate.Parameter(vRGBA.r);
				m_vSelectDelegate.parameters[2] = new EventDelegate.Parameter(vRGBA.g);
				m_vSelectDelegate.parameters[3] = new EventDelegate.Parameter(vRGBA.b);
				m_vSelectDelegate.parameters[4] = new EventDelegate.Parameter(vRGBA.a);
			}
			break;
		}

		if(bSelect)
		{
			this.OnClickITEM();
		}
	}

	public void
		OnClickITEM()
	{
		if(null == m_vSelectDelegate || null == m_vColor || null == m_vSprite)
		{
			return;
		}

		this.ExecDelegate(m_vSelectDelegate);
	}
}
