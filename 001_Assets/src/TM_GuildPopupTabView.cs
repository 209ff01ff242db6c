/*
 * Base tab for guild popups; ResetTabView stores the parent object that subclasses later cast.
 */
using System;

using UnityEngine;

[Serializable]
public class TM_GuildPopupTabView : TM_SimpleComp
{
    protected object    m_vParent       = null;

	public TM_GuildPopupTabView()
	{

	}

    public virtual void ResetTabView(object vParent)
    {
        m_vParent   = vParent;
    }
}
