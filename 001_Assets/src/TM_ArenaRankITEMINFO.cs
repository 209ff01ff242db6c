/*
 * Plain data record for one entry of the arena ranking list, filled by its constructor and read by
 * the rank list item control to draw rank, name, level, class icon and score.
 */
using UnityEngine; //!< 유니티 엔진.

public class TM_ArenaRankITEMINFO
{
#region PUBLIC_VARIABLE

	public byte             m_btGameDB			= 0;
	public int		        m_iRank				= 0;
	public int		        m_iPoint			= 0;
	public int		        m_iWin				= 0;
	public int		        m_iLose				= 0;
	public long		        m_lAccountNo		= 0;
	public long		        m_lCharNo			= 0;
	public string	        m_strNickName		= string.Empty;
	public long			    m_lExp				= 0;
	public TM_ClassType     m_eClassType        = 0;

#endregion // PUBLIC_VARIABLE

#region ACCESS_PROPERTY

	/// <summary>
	/// Sets rank, ids, nickname, game DB and score fields; m_lExp and m_eClassType are not
	/// parameters and stay at their defaults unless assigned afterwards.
	/// </summary>
	public TM_ArenaRankITEMINFO( int iRank, long lAccNo, string strNick, long lCharNo, byte btGameDB, int iPoint, int iWin, int iLose )
	{
		m_strNickName = strNick;
		m_btGameDB = btGameDB;

		m_iRank = iRank;

		m_iPoint = iPoint;	
		m_iWin = iWin;		
		m_iLose = iLose;	
		m_lCharNo = lCharNo;
		m_lAccountNo = lAccNo;
	}
#endregion // ACCESS_PROPERTY

} // end class TM_ArenaRankITEMINFO
