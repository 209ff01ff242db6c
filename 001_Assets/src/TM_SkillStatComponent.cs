/*
 * Plain serializable holders whose properties write straight to NGUI widgets.
 * TM_SKillLearningBefore shows the pre-learning notice with a gold or odin cost.
 * TM_SkillStatComponent is one stat row: icon, level text, localized name, select mark, can-learn
 * mark, disabled overlay, collider and two performance labels.
 */
using UnityEngine;
using System;

[System.Serializable]
public class TM_SKillLearningBefore
{
    [SerializeField]
    protected UILabel               m_LEARNNEEDLEVEL    = null;
    [SerializeField]
    protected GameObject            m_GOLDLEARN         = null;
    [SerializeField]
    protected UILabel               m_GOLDCOST          = null;
    [SerializeField]
    protected GameObject            m_ODINLEARN         = null;
    [SerializeField]
    protected UILabel               m_ODINCOST          = null;

    public string                   a_LearnExplan       { set { m_LEARNNEEDLEVEL.text = value;  } }
    public string                   a_GoldCost          { set { m_GOLDCOST.text = value;        } }
    public string                   a_OdinCost          { set { m_ODINCOST.text = value;        } }
    /// <summary>
    /// True shows the odin cost and hides the gold cost. The getter reads the odin object's
    /// activeSelf.
    /// </summary>
    public bool                     a_OdinUseLearn      { set { m_GOLDLEARN.SetActive(!value); m_ODINLEARN.SetActive(value); } get { return m_ODINLEARN.activeSelf; } }
}

/// <summary>
/// TM_Stat component .
/// 스킬 스탯에 추가된것
/// </summary>
[System.Serializable]
public class TM_SkillStatComponent 
{
    /************************************************************************/
    [SerializeField]
    protected int                   m_INDEX         = 0;

    /***************************************/
    [SerializeField]
    protected UISprite              m_ICON          = null;

    [SerializeField]
    protected UILabel               m_LEVEL         = null;
    [SerializeField]
    protected UILocalize            m_NAME          = null;
    [SerializeField]
    protected UISprite              m_SELECT        = null;
    [SerializeField]
    protected GameObject            m_CanLEARN      = null;     // 강화가능 표시 
    [SerializeField]
    protected UISprite              m_NOTUSE        = null;
    /// <summary>
    /// Enabled through a_STATUSE, which TM_SkillContent sets to false for unused stat entries.
    /// </summary>
    [SerializeField]
    protected BoxCollider2D         m_COLLIDER      = null;

    /***************************************/
    [SerializeField]
    protected UILabel[]             m_PERFORMANCE   = null;      // 0 : current 1: nextupgrade
    [SerializeField]
    protected GameObject            m_BASE          = null;
    /************************************************************************/
    public bool                     a_Disable       { set { m_PERFORMANCE[0].gameObject.SetActive(!value); m_PERFORMANCE[1].gameObject.SetActive(!value); m_BASE.SetActive(!value); } }
    /// <summary>
    /// Both this and a_Disable index entries 0 and 1, so the array needs at least two labels.
    /// </summary>
    public void                     SetPerformance(string strCurrent, string strNext)
    {
        m_PERFORMANCE[0].text = strCurrent;
        m_PERFORMANCE[1].text = strNext;
    }
    /************************************************************************/

    public string                   a_ICON          {   set { m_ICON.spriteName = value;}   }
    public string                   a_LEVEL         {   set { m_LEVEL.text      = value;}   }
    /// <summary>
    /// Shows or hides the whole level label object rather than only its text.
    /// </summary>
    public bool                     a_LEVELLabel    {   set { m_LEVEL.gameObject.SetActive(value);  }   }
    public bool                     a_NAMELabel     {   set { m_NAME.gameObject.SetActive(value);  }    }
    public UILocalize               a_NAME          {   get { return m_NAME;                        }   }
    public bool                     a_SELECT        
    {   
        set 
        {   
            m_SELECT.enabled = value;
        }
    }
    /// <summary>
    /// The logic is inverted: true hides the not-use overlay and false shows it.
    /// </summary>
    public bool                     a_LOCK          {   set { m_NOTUSE.enabled = !value;            }   }
    public bool                     a_CanLEARN      {   set { m_CanLEARN.SetActive(value);          }   }      // 강화가능 표시  
    /// <summary>
    /// Switches the row's 2D collider on or off.
    /// </summary>
    public bool                     a_STATUSE       {   set { m_COLLIDER.enabled = value;           }   }
    /************************************************************************/
}
