/*
 * Holds one message row read from JSON: an ID, an NPC index, and string keys for config, title,
 * explanation and prefab. A static dictionary keyed by int is exposed through a_dicMessageDATA for
 * grouping rows, but nothing in this class fills it.
 */
using UnityEngine;
using System.Collections.Generic;

public class TM_MessageData : TM_ChartData
{
	protected int	m_iMessageID		= 0;		
	protected int   m_iStepIndex        = 0;
	protected int	m_iNpcIndex			= 0;		
	protected int   m_iReuse			= 0;			

	/// <summary>
	/// It is shared by every instance and the getter returns the dictionary itself, so callers that
	/// add to it change the one program-wide table.
	/// </summary>
	protected static Dictionary<int, List<TM_MessageData>> m_dicMsgData = new Dictionary<int, List<TM_MessageData>>();
	public static Dictionary<int, List<TM_MessageData>> a_dicMessageDATA {get{return m_dicMsgData;}}
	
	protected string	m_strConfigKEY	= string.Empty;			
	protected string	m_strTitleKEY	= string.Empty;			
	protected string	m_strExplanationKEY	= string.Empty;		
	protected string	m_strPrefab			= string.Empty;			
	
	
	public TM_MessageData() : base()
	{
	}
	
	public override void	Load(SimpleJSON.JSONNode vNode)
	{
		base.Load(vNode);
		
		// The fallback is the field's current value, which is 0 on a fresh instance.
		m_iMessageID	= TM_JSONCtrl.GetINT(vNode, "iMessageID", m_iMessageID);
		m_strConfigKEY	= TM_JSONCtrl.Get(vNode, "strConfigKEY");
		m_strTitleKEY	= TM_JSONCtrl.Get(vNode, "strTitleKEY");
		m_strExplanationKEY	= TM_JSONCtrl.Get(vNode, "strExplanationKEY");
		// The JSON key is plural: strPrefabs.
		m_strPrefab			= TM_JSONCtrl.Get(vNode, "strPrefabs");
        m_iNpcIndex = TM_JSONCtrl.GetINT(vNode, "iNpcIndex", m_iNpcIndex);
	}
	
	public int  a_iMessageID {  get {  return m_iMessageID; }  }

    public int a_iNpcIndex { get { return m_iNpcIndex; } }

	/// <summary>
	/// Load never touches this value; it stays 0 until it is set through this property.
	/// </summary>
	public int  a_iReuse {  get {   return m_iReuse; }  set   {   m_iReuse = value;  }   }
	
	public string a_strConfigKEY {  get {   return m_strConfigKEY;  }  }

	public string a_strTitleKEY {  get {   return m_strTitleKEY;  }  }

	public string a_strExplanationKEY {  get {   return m_strExplanationKEY;  }  }

	public string a_strPrefab {  get {   return m_strPrefab;  }  }
}
