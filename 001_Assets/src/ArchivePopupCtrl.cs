/*
 * Shows "new" markers for mission groups whose archives are complete; this is checked once in
 * Awake. The three handlers each open a popup on the current UI and then close the archive.
 */
using UnityEngine;

[AddComponentMenu("TMComponent/Archive Popup Ctrl")]
public class TM_ArchivePopupCtrl : TM_SimpleComp
{
	protected enum TM_NewObjects
	{
		Mission = 0,
		Archieve,
		Challenge,
		Count,
	}
	
	[SerializeField] protected GameObject[] m_vNewObjects;
	
	protected override void Awake()
	{
		base.Awake();

		// All markers are hidden first, so only the completed groups end up shown.
		for(int i = 0 ; i < m_vNewObjects.Length ; ++i)
		{
			m_vNewObjects[i].SetActive(false);
		}
		
		// Marker 0 covers daily, weekly and monthly together, marker 1 covers loop, and marker 2
		// covers challenge; the length checks skip slots that are missing.
		if(TM_MissionMGR.a_inst.IsCompleteArchive(TM_MissionType.daily)
			|| TM_MissionMGR.a_inst.IsCompleteArchive(TM_MissionType.weekly)
			|| TM_MissionMGR.a_inst.IsCompleteArchive(TM_MissionType.monthly))
		{
			if(m_vNewObjects.Length > 0 && null != m_vNewObjects[0])
				m_vNewObjects[0].SetActive(true);
		}
		
		if(TM_MissionMGR.a_inst.IsCompleteArchive(TM_MissionType.loop))
		{
			if(m_vNewObjects.Length > 1 && null != m_vNewObjects[1])
				m_vNewObjects[1].SetActive(true);
		}
		
		if(TM_MissionMGR.a_inst.IsCompleteArchive(TM_MissionType.challenge))
		{
			if(m_vNewObjects.Length > 2 && m_vNewObjects[2] != null)
				m_vNewObjects[2].SetActive(true);
		}
	}
	
	public void OnOpenMissionPopup()
	{
		TM_UIBase										vUI = TM_UIBase.a_vCurrentUI;
		if(vUI != null)
		{
			vUI.OpenMissionPopup();
			vUI.OnCloseArchive();
		}
	}

	public void OnOpenArchivePopup()
	{
		TM_UIBase										vUI = TM_UIBase.a_vCurrentUI;
		if(vUI != null)
		{
			vUI.OpenMissionArchivePopup();
			vUI.OnCloseArchive();
		}
	}

	public void OnOpenChallengeMissionPopup()
	{
		TM_UIBase										vUI = TM_UIBase.a_vCurrentUI;
		if(vUI != null)
		{
			vUI.OpenChallengeMissionPopup();
			vUI.OnCloseArchive();
		}
	}
	
	public void OnDestroyPopup()
	{
		// Unlike the handlers above, this one does not check the current UI for null.
		TM_UIBase.a_vCurrentUI.OnCloseArchive();
	}
}
