using SimpleJSON;

//! \brief 친구/골드 보낼 대상 검색 결과 한 명 (계정 번호, 이름, 서버(Game DB), 접속/하트 경과 시간, 경험치, 직업)
//! 경험치와 직업은 대상의 Game DB 에서 따로 받아 CanUpdateTailInfo 로 채운다
public class TM_FriendRequestResponse
{
	protected long			m_lUserID		= 0;
	protected string		m_strUserName	= string.Empty;
	protected int			m_iGameDB		= 0;
	protected int			m_iLoginDate	= 0;		// 접속 종료 뒤 지난 초 (0 : 접속 중)
	protected int			m_iHeartDate	= 0;		// 우정 포인트를 보낸 뒤 지난 초
	protected long			m_lExp			= 0;
	protected TM_ClassType	m_eClassType;

	private const string m_strUserIDKEY		= "Friend No";
	private const string m_strUserNameKEY	= "Friend Name";
	private const string m_strGameDBKEY		= "Game DB";
	private const string m_strLoginDateKEY	= "Login Date";
	private const string m_strHeartDateKEY	= "Heart Date";

	public TM_FriendRequestResponse()
	{
	}

	/// <summary>
	/// A null node leaves every field unchanged. Exp and class are not part of this node.
	/// </summary>
	public virtual void FromJSON(JSONNode vDATA)
	{
		if (vDATA == null)
			return;

		m_lUserID		= TM_JSONCtrl.GetLONG(vDATA, m_strUserIDKEY);
		m_strUserName	= TM_JSONCtrl.Get(vDATA, m_strUserNameKEY);
		m_iGameDB		= TM_JSONCtrl.GetINT(vDATA, m_strGameDBKEY);
		m_iLoginDate	= TM_JSONCtrl.GetINT(vDATA, m_strLoginDateKEY);
		m_iHeartDate	= TM_JSONCtrl.GetINT(vDATA, m_strHeartDateKEY);
	}

	/// <summary>
	/// This fills exp and class only for the matching user. On a mismatch it changes nothing and
	/// returns false, so the caller can try another entry.
	/// </summary>
	public bool CanUpdateTailInfo(long lUserID, long lExp, TM_ClassType eClassType)
	{
		if (m_lUserID != lUserID)
			return false;

		m_lExp			= lExp;
		m_eClassType	= eClassType;
		return true;
	}

	public long			a_lUserID		{ get { return m_lUserID; } set { m_lUserID = value; } }
	public string		a_strUserName	{ get { return m_strUserName; } set { m_strUserName = value; } }
	public int			a_iGameDB		{ get { return m_iGameDB; } set { m_iGameDB = value; } }
	public int			a_iLoginDate	{ get { return m_iLoginDate; } set { m_iLoginDate = value; } }
	public int			a_iHeartDate	{ get { return m_iHeartDate; } set { m_iHeartDate = value; } }
	public long			a_lExp			{ get { return m_lExp; } set { m_lExp = value; } }
	public TM_ClassType	a_eClassType	{ get { return m_eClassType; } set { m_eClassType = value; } }
}
