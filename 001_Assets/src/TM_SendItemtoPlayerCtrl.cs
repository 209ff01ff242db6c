/*
 * Controller for the send-to-player popup. It stores the exit delegate and the chosen target, and
 * switches between the Select and Setting inner frames in m_vInnerFrame, indexed by
 * TM_SendInnerFrame. ResetCTRL always starts on Select.
 */
using UnityEngine;

[AddComponentMenu( "TMComponent/Send Item To Player Ctrl" )]
public class TM_SendItemtoPlayerCtrl : TM_SimpleComp
{
	protected EventDelegate m_vExitDelegate;
	protected TM_FriendRequestResponse m_vSendTargetINFO;

	[SerializeField] protected TM_SendItemToPlayerInnerFrameBase[] m_vInnerFrame;

	#region GET
	public EventDelegate a_vExitDelegate{ get{ return m_vExitDelegate; } }
	public TM_FriendRequestResponse a_vSendTargetINFO{ get{ return m_vSendTargetINFO; } set{ m_vSendTargetINFO = value; } }
	#endregion

	#region FUNC
	public void ResetCTRL( EventDelegate vExitDelegate )
	{
		m_vExitDelegate = vExitDelegate;

		DoInnerFrameChange( TM_SendInnerFrame.Select );
	}

	public void DoInnerFrameChange( TM_SendInnerFrame eActiveInnerFrame )
	{
		// The frame is activated before ResetInnerFrame, so it is reset while active; only Select
		// and Setting hide each other.
		m_vInnerFrame[(int)eActiveInnerFrame].gameObject.SetActive( true );
		m_vInnerFrame[(int)eActiveInnerFrame].ResetInnerFrame( this );

		switch ( eActiveInnerFrame )
		{
		case TM_SendInnerFrame.Select:
			m_vInnerFrame[(int)TM_SendInnerFrame.Setting].gameObject.SetActive( false );
			break;
		case TM_SendInnerFrame.Setting:
			m_vInnerFrame[(int)TM_SendInnerFrame.Select].gameObject.SetActive( false );
			break;
		}
	}

	public TM_SendItemToPlayerInnerFrameBase GetCurrInnerFrame()
	{
		// Returns the first active frame in array order, or null when none is active.
		foreach ( TM_SendItemToPlayerInnerFrameBase vINFO in m_vInnerFrame )
		{
			if ( vINFO.gameObject.activeSelf == true )
			{
				return vINFO;
			}
		}

		return null;
	}
	#endregion
}
