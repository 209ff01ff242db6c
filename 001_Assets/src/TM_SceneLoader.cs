/*
 * Holds one scene transition set in the inspector (a target, a loading scene, chart data, and a
 * start position and direction) and passes it to TM_ResMGR.LoadScene. The three load methods
 * differ only in target: the configured scene, the manager's last scene or its previous scene. The
 * properties let callers retarget the loader before calling them.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Scene Loader")]
public class TM_SceneLoader : TM_SimpleComp 
{
	#region ☆ FIELD:

	[SerializeField] protected string		m_strLoadingScene;
	[SerializeField] protected string		m_strTargetScene;
	[SerializeField] protected string		m_strChartData;
	[SerializeField] protected Vector3		m_vStartPOS;
	[SerializeField] protected Vector3		m_vStartDIR;

	#endregion

	#region ☆ PROPERTY:

	public string a_strLoadingScene { get { return m_strLoadingScene; } set { m_strLoadingScene = value; } }
	public string a_strTargetScene { get { return m_strTargetScene; } set { m_strTargetScene = value; } }
	public string a_strChartData { get { return m_strChartData; } set { m_strChartData = value; } }

	public Vector3 a_vStartPOS { get { return m_vStartPOS; } set { m_vStartPOS = value; } }
	public Vector3 a_vStartDIR { get { return m_vStartDIR; } set { m_vStartDIR = value; } }

	#endregion
	
	#region ☆ INTERFACE:

	public virtual void SaveAccountAndLoadScene()
	{
		// Does nothing when no UI is current; otherwise the current UI receives this loader.
		if(null != TM_UIBase.a_vCurrentUI)
		{
			TM_UIBase.a_vCurrentUI.SaveAccountAndLoadScene(this);
		}
	}

	public virtual void LoadScene()
	{
		TM_ResMGR.a_inst.LoadScene(m_strTargetScene, m_strLoadingScene, m_strChartData, m_vStartPOS, m_vStartDIR);
	}

	public virtual void GoBACK() 
	{
		TM_ResMGR.a_inst.LoadScene(TM_ResMGR.a_inst.a_strLastScene, m_strLoadingScene, m_strChartData, m_vStartPOS, m_vStartDIR);
	}
	
	public virtual void GoPREV()
	{
		TM_ResMGR.a_inst.LoadScene(TM_ResMGR.a_inst.a_strPrevScene, m_strLoadingScene, m_strChartData, m_vStartPOS, m_vStartDIR);
	}

	#endregion
}
