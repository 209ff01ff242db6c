/*
 * Turns taps on this object into character selection in the lobby and forwards press and drag
 * input to a joystick control. Initialize must run first: it stores the square UI and the
 * joystick, or deactivates this object when either one is null. m_isRightDrag is true between
 * OnDragStart and OnDragEnd. That flag lets drags be forwarded and keeps OnRelease from treating
 * the gesture as a tap.
 */
using UnityEngine;

// 유저 캐릭터 Raycast 조정하는 클래스
// 이 Script가 위치해 있는 오브젝트에 유저 캐릭이 Raycast에 맞았는지 검출
// -> 맞은 캐릭터를 유저정보 표시로 전달
[AddComponentMenu("TMComponent/User raycast ctrl")]
public class TM_UserRaycastCtrl : TM_SimpleComp
{
    protected TM_JoystickCtrl m_vJoyStickCtrl;
    protected bool m_isRightDrag;
    protected TM_SquareUI m_vSquareUI;
    
    // inspector
    [SerializeField]
    protected BoxCollider2D m_vRight;

    // method
    public TM_UserRaycastCtrl()
    {
    }
    public void Initialize( TM_JoystickCtrl vCTRL, TM_SquareUI vSquare )
    {
        m_vSquareUI = vSquare;

        // The square UI is stored before this check, but the joystick is kept only when both
        // arguments are present.
        if ((null == vCTRL) || (null == m_vSquareUI))
        {
            gameObject.SetActive(false);
            return;
        }
        m_vJoyStickCtrl = vCTRL;
    }

    protected virtual void OnPress(bool bPressed)
    {
        if ((m_vJoyStickCtrl) && enable)
        {
            m_vJoyStickCtrl.SendMessage("OnPress", bPressed);
        }
    }

    protected virtual void OnDrag(Vector2 vDelta)
    {
        if ((m_vJoyStickCtrl) && m_isRightDrag && enable)
        {
            m_vJoyStickCtrl.SendMessage("OnDrag", vDelta);
        }
    }

	// 유저 캐릭터이면 캐릭터이벤트(DB+월드좌표) >> UserInfo 에 Send
	public void OnPress()
	{
		m_isRightDrag = false;
	}
	
	public void OnRelease()
	{
		if (!enable)
		{
			return;
		}
		
		// 드래그일때는 호출하지 않음
		if ( m_isRightDrag )
		{
			return;
		}

		// 마우스 클릭좌표
		Vector3 vClickScreenPosition = Input.mousePosition;
		// The first touch, when there is one, overrides the mouse position.
		if (Input.touchCount > 0)
		{
			Vector2 v = Input.GetTouch( 0 ).position;
			vClickScreenPosition = new Vector3( v.x, v.y, 0 );
		}

		if( m_vSquareUI.a_vTopMenu.a_eMenuType != TM_MenuStyle.Lobby )
		{
			return;
		}

		Ray vClickRay = m_vSquareUI.a_vCamera3D.GetComponentInChildren<Camera>().ScreenPointToRay( vClickScreenPosition );
		// A hit on the champion ends the search, so characters behind it are not picked.
		if( m_vSquareUI.a_vChampionCTRL.HitTest( vClickRay ) )
		{
			return;
		}

        // The main character is skipped, and only the first other character whose hit test passes
        // is sent to CallUserinfoFunc.
        foreach (TM_CharacterCtrl vCharCtrl in m_vSquareUI.a_vDicCHARs.Values)
        {
            if (vCharCtrl == m_vSquareUI.a_vMainChar) continue;
            if (vCharCtrl.HitTest(vClickRay))
            {
                m_vSquareUI.CallUserinfoFunc(vCharCtrl);
                break;
            }
        }
	}

	protected void OnDragStart()
	{
		m_isRightDrag = true;
	}

	protected void OnDragEnd()
	{
		m_isRightDrag = false;
	}

    public void ReleaseDIR()
    {
        if( null == m_vJoyStickCtrl )
        {
            return;
        }
        m_vJoyStickCtrl.SendMessage( "ReleaseDIR" );
    }

    /// <summary>
    /// Maps to this GameObject's own active flag, which the handlers above check before they
    /// forward anything.
    /// </summary>
    public bool enable
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }
}
