using UnityEngine;

//
// 영토의 타깃을 지정하는 팝업에 대한 컨트롤러
//
public class TM_GuildTerritoryTargetSettingCtrl : TM_SimpleComp {
	/////////////////////////////////////////////////////////////////////////
	//
	// Variable
	//
	// { 멤버
	protected EventDelegate				m_vAutoResponse	= null;
	// }

	/////////////////////////////////////////////////////////////////////////
	//
	// Method
	//

	/// <summary>
	/// 리셋
	/// </summary>
	public void ResetCTRL(EventDelegate vAutoResponse)
	{
		// OnTargetSElect_AUTO passes this as the response callback. It is null until ResetCTRL is
		// called.
		m_vAutoResponse		= vAutoResponse;
	}
	
	/// <summary>
	/// 서버지정으로 변경
	/// </summary>
	public void OnTargetSelect_SELF()
	{
	}
	
	/// <summary>
	/// 자동으로 변경
	/// </summary>
	public void OnTargetSElect_AUTO()
	{
		// 네트워크 통신에 다해서 서버담당자에게 넘김
		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_SAVE_RECOMMANDTERRITORY(-1, -1, m_vAutoResponse ) );
	}
}
