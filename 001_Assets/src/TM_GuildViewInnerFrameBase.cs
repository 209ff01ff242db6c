/*
 * Base for frames inside a guild view: ResetInnerFrame stores the parent view, EndInnerFrame is an
 * empty hook, and the properties read guild data from the global account controller on each
 * access.
 */
using UnityEngine;
using System;

[Serializable]
public class TM_GuildViewInnerFrameBase : TM_Component
{
    protected TM_GuildBaseView	m_vParentView	= null;

	public TM_GuildViewInnerFrameBase()
    {

    }

    public virtual void ResetInnerFrame(TM_GuildBaseView vParentView)
    {
        m_vParentView = vParentView;
    }

    public virtual void EndInnerFrame()
    {

    }

    public	TM_Guild		a_vGUILD
    {
        get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuild; }
    }

    protected TM_GuildPersonalInfomation a_vGuildPersonalInfo
    {
        get { return TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_vGuildPersonalInfo; }
    }
}
