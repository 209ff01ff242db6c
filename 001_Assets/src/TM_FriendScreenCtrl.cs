/*
 * Drives a four-tab friend screen. For each server record it builds one friend-item prefab into
 * one of three grids and keeps three item lists in step with those grids. Each tab click switches
 * the visible panel through SelectTabSetting, clears every list and starts an account-controller
 * coroutine whose callback refreshes counts and scroll position. The public Update*List methods
 * and UpdateFindFriendResult are the per-record entry points that fill the grids. Sorting only
 * stores m_eCompareType and asks the friend grid to reposition, so CompareFriend runs at the
 * grid's next layout. Items carry delete flags, and the FindDelete methods sweep flagged items,
 * destroy them and re-check scrolling.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("TMComponent/FriendScreen Ctrl")]
public class TM_FriendScreenCtrl : TM_SimpleComp
{
	//-- Const 
	// 게임 친구 목록 스크롤 갯수
	private const int m_iGameFriendListScrollCount = 8;
	// 요청/수락 대기 갯수
	private const int m_iMakeGameFriendListScrollCount = 5;

	//-- Enumerator
	// 정렬 타입
	private TM_FriendListSortType m_eCompareType;
	// 현재 탭 정보
	private int m_iCurrentTab;
	// 요청/수락 대기 체크
	private bool m_bWaitTabCheck;
		
	//-- Field
	// 0:인비테이션, 1:SNS친구 2:친구초대(요청/수락 대기) 3:친구목록
	[SerializeField]protected UISprite[]	m_vTabMenuButton;
	/// <summary>
	/// Index i of this array and of m_vSelectMenu belong to the same tab. SelectTabSetting loops
	/// over this array's length and indexes m_vSelectMenu with it, so m_vSelectMenu must be at
	/// least as long.
	/// </summary>
	[SerializeField]protected UISprite[]	m_vSelectTabMenuButton;
	[SerializeField]protected GameObject[]	m_vSelectMenu;
	// 요청/수락 대기
	[SerializeField]protected UIPanel				m_vMakeGameFriendLeftScrollViewPanel;
	[SerializeField]protected UIScrollView			m_vMakeGameFriendLeftScrollView;
	[SerializeField]protected UIPanel				m_vMakeGameFriendRightScrollViewPanel;
	[SerializeField]protected UIScrollView 			m_vMakeGameFriendRightScrollView;
	[SerializeField]protected UIGrid				m_vMakeGameFriendLeftGrid;
	[SerializeField]protected UIGrid				m_vMakeGameFriendRightGrid;
	[SerializeField]protected UILabel				m_vMakeGameFriendCountLabel;
	[SerializeField]protected UIInput				m_vMakeGameFriendInput;
	[SerializeField]protected UILabel				m_vMakeGameFriendInputLabel;
	[SerializeField]protected UILocalize			m_vMakeGameFriendActionLabel;
	/// <summary>
	/// Element 0 marks the accept-wait sub-tab and element 1 the request-wait sub-tab. Their active
	/// state also records which sub-tab is selected, and OnClickAcceptWaitButton and
	/// OnClickReqWaitButton read it.
	/// </summary>
	[SerializeField]protected UISprite[]			m_vMakeGameFriendTabTypeSprite;
	// 친구목록
	[SerializeField]protected UIPanel				m_vGameFriendListScrollViewPanel;
	[SerializeField]protected UIScrollView			m_vGameFriendListScrollView;
	[SerializeField]protected UIGrid				m_vGameFriendListGrid;
	[SerializeField]protected UILabel				m_vGameFriendListFriendCountLabel;
	[SerializeField]protected GameObject			m_vGameFriendListSortNameButton;
	[SerializeField]protected GameObject			m_vGameFriendListSortTimeButton;

	// 친구목록 컨테이너
	private List<TM_FriendItemCtrl> m_vFriendItemList = new List<TM_FriendItemCtrl>();
	// 보냄/수락 친구 목록 컨테이너
	private List<TM_FriendItemCtrl> m_vSentFriendItemList = new List<TM_FriendItemCtrl>();
	// 추천 친구 목록 컨테이너
	private List<TM_FriendItemCtrl> m_vRecommendationFriendList = new List<TM_FriendItemCtrl>();
	// 찾을 친구 이름 
	string m_strFindName = string.Empty;

	protected override void Awake ()
	{
		base.Awake();

		// m_iCurrentTab starts at 0, so the tab guard passes and the screen opens on the friend
		// list with its load request already started.
		OnClickGameFriendList();
		// Date order is chosen after the load starts. It only installs the comparer, which then
		// applies whenever the grid repositions as items arrive.
		OnClickSortTimeButton();
	}

	//----------------------------------------------------------------
	// 인비테이션 
	public void OnClickInviteSnsFriend() 
	{
		// Each tab handler returns early when its tab is already current, so a repeated click
		// neither rebuilds the panel nor requests data again.
		if(m_iCurrentTab ==0)
			return;
		
		SelectTabSetting(0);
	}

	// SNS 친구 목록
	public void OnClickSnsFrieendList()
	{
		if(m_iCurrentTab ==1)
			return;

		SelectTabSetting(1);
	}

	// 게임 친구 초대.
	public void OnClickInviteGameFriend()
	{
		if(m_iCurrentTab ==2)
			return;

		// This tab goes through UpdateInviteGameFriend, which selects tab 2, clears all lists and
		// loads invite data. The sub-tab is then forced back to accept-wait.
		UpdateInviteGameFriend();
		UpdateMakeFriendTabType(TM_MakeFriendTabType.tm_accept);
	}

	// 친구 목록
	public void OnClickGameFriendList()
	{
		if(m_iCurrentTab ==3)
			return;

		SelectTabSetting(3);

		ClearFriendItemList();

		// UpdateMenuInfo is passed by its name as a string to become the completion callback, so
		// renaming that method silently drops the refresh.
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_FRIEND_GAME(CreateEventDelegate(this, "UpdateMenuInfo"),null));		
	}

	// 시간 정렬
	public void OnClickSortTimeButton()
	{
		SortFriend(TM_FriendListSortType.date);
	}
	
	// 이름 정렬
	public void OnClickSortNameButton()
	{
		SortFriend(TM_FriendListSortType.name);
	}

	// 레벨 정렬
	public void OnClickSortLevelButton()
	{
		SortFriend(TM_FriendListSortType.level);
	}

	// 모두 보내기
	public void OnClickSendAllButton()
	{
		// 모두 보냄 상태일 때
		int iDisableCount = 0;
		// A friend counts as done when its friendship button is disabled. If every item is done,
		// including an empty list where 0 equals 0, a notice is shown and nothing is sent.
		for(int i=0; i<m_vFriendItemList.Count; i++)
		{
			if(m_vFriendItemList[i].GetStateDisableFriendShipButton())
			{
				iDisableCount++;
			}
		}
		if(iDisableCount == m_vFriendItemList.Count)
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_can_use_send_friendship"),new string[]{"text_key_ui_ok"},null);
			return;
		}

		// 보내지 않은 친구를 리스트에 등록
		List<TM_FriendItemCtrl> vItemList = new List<TM_FriendItemCtrl>();
		// Selection here uses the send flag rather than the button state checked above.
		for(int i=0; i<m_vFriendItemList.Count; i++)
		{
			if(!m_vFriendItemList[i].GetFriendShipSendFlag()) // 이미 보냈으면 제외
			{
				vItemList.Add(m_vFriendItemList[i]);
			}
		}

		// 보내기 처리
		for(int i=0; i < vItemList.Count; i++)
		{
			// Every call receives the batch size, and only the last call receives true. With three
			// unsent friends, indexes 0 and 1 pass false and index 2 passes true.
			vItemList[i].SendAllFriendShipPoint(i == vItemList.Count-1?true:false, vItemList.Count);
		}
	}
	
	// 모드 셋팅 
	//-------------------------------------------------
	//-------------------------------------------------
	private void SelectTabSetting(int iSelect)
	{
		m_iCurrentTab = iSelect;
		
		for(int i=0;i<m_vSelectTabMenuButton.Length;i++)
		{
			// Only the chosen index is activated and all others are deactivated. An index outside
			// the array therefore leaves every tab hidden.
			m_vSelectTabMenuButton[i].gameObject.SetActive(i==iSelect?true:false);
			m_vSelectMenu[i].SetActive(i==iSelect?true:false);
		}
	}

	//----------------------------------------------------------------
	public void ClearFriendItemList()	
	{
		// 게임 친구 리스트 
		ClearFriendList(m_vFriendItemList);
		// 보냄/수락 친구 목록 컨테이너
		ClearFriendList(m_vSentFriendItemList);
		// 추천 친구 목록 컨테이너
		ClearFriendList(m_vRecommendationFriendList);

		// 게임 친구 카운트 / 버튼
		UpdateMenuInfo();
		// 수락/요청 친구 카운트 / 버튼
		UpdateReceiveFriendInfo();
	}

	public void ClearFriendList(List<TM_FriendItemCtrl> vList)
	{
		// Each item's GameObject is destroyed through the current UI before the list is cleared,
		// so no list keeps references to destroyed items. Any of the three lists can be passed
		// here.
		for (int i = 0; i < vList.Count; i++)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vList[i].gameObject);
		}		
		vList.Clear();
	}

	// 개수 갱신
	public void UpdateMenuInfo()
	{
		// Both count labels use the same localized format key, filled with the current list size.
		ResetFormatKEY(m_vGameFriendListFriendCountLabel, "text_key_friend_max_count", m_vFriendItemList.Count);
		FriendScrollActive(m_vFriendItemList, m_vGameFriendListScrollView, m_iGameFriendListScrollCount);
	}

	// 요청/수락 친구 개수 갱신
	public void UpdateReceiveFriendInfo()
	{
		ResetFormatKEY(m_vMakeGameFriendCountLabel, "text_key_friend_max_count", m_vSentFriendItemList.Count);

		FriendScrollActive(m_vSentFriendItemList, m_vMakeGameFriendLeftScrollView, m_iMakeGameFriendListScrollCount);
	}

	//  스크롤 위치
	public void FriendScrollActive(List<TM_FriendItemCtrl> vList, UIScrollView vScrollView, int iCount)
	{
		// Scrolling is only touched when the list fits without it. With the friend list threshold
		// of 8, eight items send the view back to the top and nine leave the scroll position
		// alone.
		bool bActive = (vList.Count > iCount) ? true: false;

		if(!bActive)
		{
			// 스크롤뷰 제일 위쪽으로 이동
			vScrollView.transform.localPosition = Vector3.zero;

			// 스크롤 패널의 위치를 원위치 시킨다 (간헐적인 오류)
			UIPanel vPanel = vScrollView.GetComponent<UIPanel>();
			// The panel's clip offset is zeroed together with the transform so clipping stays
			// aligned with the moved view. A view without a UIPanel is only moved.
			if (vPanel != null)
				vPanel.clipOffset = Vector2.zero;
		}
	}

	public void RecommendationFriendScrollActive()
	{
		// The recommendation list uses the same threshold of 5 as the request/accept list.
		FriendScrollActive(m_vRecommendationFriendList, m_vMakeGameFriendRightScrollView, m_iMakeGameFriendListScrollCount);
	}

	// 친구에 목록만들기

	//----------------------------------------------------------------
	// 인게임 친구 목록
	public void UpdateFriendList(long lFriendID, 
		string strFriendName, int iGameDB, int iLoginDate, int iHeartDate)
	{
		// Each record gets a new prefab instance parented under the friend grid. A failed load
		// returns with nothing added, and an instance without TM_FriendItemCtrl is destroyed so it
		// does not stay in the grid.
		GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI(
			"Prefabs/UI/Common/ui_friend_item", m_vGameFriendListGrid.transform
		);

		if(vObj == null)
			return;

		TM_FriendItemCtrl vCtrl = vObj.GetComponent<TM_FriendItemCtrl>();
		
		if(vCtrl == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
			return;
		}
		
		vCtrl.ButtonSetting(TM_FriendMenuType.MENU_FRIEND);
		// Exp is passed as -1 and class as 0 because a friend list record carries neither.
		vCtrl.UpdateInfo(
			lFriendID, -1, iLoginDate, iHeartDate, 0, strFriendName, iGameDB
		);

		m_vFriendItemList.Add(vCtrl);
		// repositionNow defers layout, and the custom sort with it, to the grid's next update, so
		// several adds in a row are laid out together.
		m_vGameFriendListGrid.repositionNow = true;
	}

	//---------------------------------------------------------------------
	// 요청/수락 대신에 보낸 친구
	public void UpdateSentFriendList(long lFriendID, 
		string strFriendName, int iGameDB, int iLoginDate, TM_FriendMenuType eType)
	{
		GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI(
			"Prefabs/UI/Common/ui_friend_item", m_vMakeGameFriendLeftGrid.transform
		);

		if(vObj == null)
			return;

		TM_FriendItemCtrl vCtrl = vObj.GetComponent<TM_FriendItemCtrl>();
		
		if(vCtrl == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
			return;
		}
		// Here the caller's menu type decides which buttons the item shows, while the other
		// builders fix it.
		vCtrl.ButtonSetting(eType);

		vCtrl.UpdateInfo(
			lFriendID, -1, iLoginDate, -1, 0, strFriendName, iGameDB
		);
		
		m_vSentFriendItemList.Add(vCtrl);
		m_vMakeGameFriendLeftGrid.repositionNow = true;
	}

	//---------------------------------------------------------------------
	// 초대를 위한 파인드 친구
	public void UpdateRecommendationFriendList(long lFriendID, 
	                                           string strFriendName, long lExp, byte btClassID, int iLoginDate)
	{
		GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI(
			"Prefabs/UI/Common/ui_friend_item", m_vMakeGameFriendRightGrid.transform
			);
		
		if(vObj == null)
			return;
		
		TM_FriendItemCtrl vCtrl = vObj.GetComponent<TM_FriendItemCtrl>();
		if(vCtrl == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
			return;
		}
		
		vCtrl.ButtonSetting(TM_FriendMenuType.MENU_INVITE_FRIEND_RIGHT);		
		// The game DB comes from the local account, not from the record. Convert.ToInt32 throws
		// FormatException on a non-numeric string and returns 0 for null.
		vCtrl.UpdateInfo(
			lFriendID, lExp, iLoginDate, -1, btClassID, strFriendName, Convert.ToInt32(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strGameDB)
			);


		m_vRecommendationFriendList.Add(vCtrl);
		m_vMakeGameFriendRightGrid.repositionNow = true;
	}	

	//---------------------------------------------------------------------
	// 삭제 플래그 체크된 친구 제거 (Friend)
	public void FindDeleteCurrentFriend()
	{
		for(int i=0; i<m_vFriendItemList.Count; i++)
		{
			if(m_vFriendItemList[i].GetDeleteFlag())
			{
				TM_UIBase.a_vCurrentUI.DestroyUI(m_vFriendItemList[i].gameObject);
				m_vFriendItemList.Remove(m_vFriendItemList[i]);
				// Remove shifts later items down, so i steps back to check the same index again.
				// With A and B flagged in [A, B, C], both are removed and C stays.
				i--;
			}
		}

		// The grid is repositioned and the count refreshed even when nothing was removed.
		m_vGameFriendListGrid.repositionNow = true;

		// 수치 변경
		UpdateMenuInfo();
	}
	
	// 삭제 플래그 체크된 친구 제거 (추천 친구)
	public void FindDeleteRecommendationFriend()
	{
		for(int i=0; i<m_vRecommendationFriendList.Count; i++)
		{
			if(m_vRecommendationFriendList[i].GetDeleteFlag())
			{
				TM_UIBase.a_vCurrentUI.DestroyUI(m_vRecommendationFriendList[i].gameObject);
				m_vRecommendationFriendList.Remove(m_vRecommendationFriendList[i]);
				i--;
			}
		}
		
		m_vMakeGameFriendRightGrid.repositionNow = true;
		
		// 추천 친구의 수치 변경
		FriendScrollActive(m_vRecommendationFriendList, m_vMakeGameFriendRightScrollView, m_iMakeGameFriendListScrollCount);
	}

	// 보내고 난 후 제거
	public void FindDeleteSentFriend()
	{
		for(int i=0; i<m_vSentFriendItemList.Count; i++)
		{
			if(m_vSentFriendItemList[i].GetDeleteFlag())
			{
				TM_UIBase.a_vCurrentUI.DestroyUI(m_vSentFriendItemList[i].gameObject);
				m_vSentFriendItemList.Remove(m_vSentFriendItemList[i]);
				i--;
			}
		}
		
		m_vMakeGameFriendLeftGrid.repositionNow = true;
		
		// 수치 변경
		FriendScrollActive(m_vSentFriendItemList, m_vMakeGameFriendLeftScrollView, m_iMakeGameFriendListScrollCount);
	}

	// 보낸 친구 목록 삭제플래그를 초기화.
	public void ResetSentFriendList()
	{
		for(int i=0; i<m_vSentFriendItemList.Count; i++)
		{
			// Only the delete flags are cleared; the items stay in the list and in the grid.
			m_vSentFriendItemList[i].SetDeleteFlag(false);
		}
	}

	// 친구 찾기 (모든 리스트)
	public TM_FriendItemCtrl FindFriend(long lFriendNo)
	{
		// The search walks the grids' child transforms, not the item lists: first the left
		// request/accept grid, then the recommendation grid, then the friend list. The first
		// matching ID wins, so an ID that appears in several grids resolves to the earliest grid.
		foreach(Transform itemTransform in m_vMakeGameFriendLeftGrid.GetChildList())
		{
			if(itemTransform==null)
				continue;
			
			TM_FriendItemCtrl pItem = itemTransform.GetComponent<TM_FriendItemCtrl>();
			if(pItem==null)
				continue;

			if(pItem.a_lFriendID == lFriendNo)
				return pItem;
		}

		foreach(Transform itemTransform in m_vMakeGameFriendRightGrid.GetChildList())
		{
			if(itemTransform==null)
				continue;
			
			TM_FriendItemCtrl pItem = itemTransform.GetComponent<TM_FriendItemCtrl>();
			if(pItem==null)
				continue;
			
			if(pItem.a_lFriendID == lFriendNo)
				return pItem;
		}

		foreach(Transform itemTransform in m_vGameFriendListGrid.GetChildList())
		{
			if(itemTransform==null)
				continue;
			
			TM_FriendItemCtrl pItem = itemTransform.GetComponent<TM_FriendItemCtrl>();
			if(pItem==null)
				continue;
			
			if(pItem.a_lFriendID == lFriendNo)
				return pItem;
		}
		return null;
	}

	// 캐릭터 정보갱신
	public void UpdateCharacterInfo(long lFriendNo, long lExp, byte btClassID)
	{
		TM_FriendItemCtrl pCtrl = FindFriend(lFriendNo);
		if(pCtrl == null)
			return;
		
		// Only exp and class carry new values. The other arguments are -1 or an empty string, and
		// how they are handled is up to UpdateInfo.
		pCtrl.UpdateInfo(-1, lExp, -1, -1, btClassID, string.Empty, -1);
	}


	//-------------------------------- 초대 전용 --------------------------------
	//---------------------------------------------------------------------
	// 초대 전용 NET API 콜백
	public void UpdateFindFriendResult(long lAccountNo, long lExp, byte btClassID, int iLoginDate, byte btGameDB)
	{
		//-- 이전 리스트 모두 제거.
		ClearFriendList(m_vRecommendationFriendList);

		GameObject vObj = TM_UIBase.a_vCurrentUI.AddDynamicUI(
			"Prefabs/UI/Common/ui_friend_item", m_vMakeGameFriendRightGrid.transform
			);
		
		// The previous results are already cleared at this point, so a failed prefab load leaves
		// the recommendation list empty.
		if(vObj == null)
			return;
		
		TM_FriendItemCtrl vCtrl = vObj.GetComponent<TM_FriendItemCtrl>();
		if(vCtrl == null)
		{
			TM_UIBase.a_vCurrentUI.DestroyUI(vObj);
			return;
		}
		
		vCtrl.ButtonSetting(TM_FriendMenuType.MENU_INVITE_FRIEND_RIGHT);

		// This callback receives no name, so the item shows m_strFindName, which FindSearchFriend
		// stored before sending the request.
		vCtrl.UpdateInfo(
			lAccountNo, lExp, iLoginDate, -1, btClassID, m_strFindName, btGameDB
		);
		
		m_vRecommendationFriendList.Add(vCtrl);
		m_vMakeGameFriendRightGrid.repositionNow = true;
	}

	//---------------------------------------------------------------------
	// 인비테이션 찾기
	public void FindSearchFriend()
	{
		// Empty input and the player's own nickname are both rejected with a one-button message
		// before any request is sent.
		if(m_vMakeGameFriendInput.value == string.Empty)
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, 
			                                  Localization.Get("text_key_ui_newid_msg"), new string[] {"text_key_ui_ok"}, new EventDelegate[1][]);
			return;
		}
		
		// 찾고자하는대상이 본인의 닉네임입니다
		if(m_vMakeGameFriendInput.value == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName)
		{
			TM_UIBase.a_vCurrentUI.MessageBox(TM_MBType.OneButton, 
			                                  Localization.Get("text_key_ui_cant_find_myname"), new string[] {"text_key_ui_ok"}, new EventDelegate[1][]);
			return;
		}

		// 찾는 친구 이름 백업
		m_strFindName = m_vMakeGameFriendInput.value;
		// The name is also copied to a static on TM_GameMGR, where code outside this screen can
		// read it.
		TM_GameMGR.a_strFindTargetName = m_vMakeGameFriendInput.value;

		// The input is cleared only after the name is saved in both places; the request below uses
		// the saved copy.
		ResetFindInput();
		
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDFIND(
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strGameDB,
			m_strFindName, null
		));
	}

	//---------------------------------------------------------------------
	// 보낸 친구 체크
	public void SelectSendFriendShip()
	{
		for(int i=0; i<m_vFriendItemList.Count; i++)
		{
			// 보낸 친구 리셋.
			if(m_vFriendItemList[i].GetFriendShipSendFlag())
			{
				// SendFlag를 리셋하지 않음.
				m_vFriendItemList[i].UpdateFriendShipButton(false, -1);
			}
		}
	}

	// 인풋 리셋
	public void ResetFindInput()
	{
		m_vMakeGameFriendInput.value = string.Empty;
	}

	// 정렬
	private void SortFriend(TM_FriendListSortType eType)
	{
		m_eCompareType = eType;

		// Custom sorting routes the grid's order through CompareFriend, which reads the
		// m_eCompareType set just above.
		m_vGameFriendListGrid.sorting = UIGrid.Sorting.Custom;
		m_vGameFriendListGrid.onCustomSort = CompareFriend;
		m_vGameFriendListGrid.repositionNow = true;
	}

	//-----------------------------------------------------------
	// 게임 초대 리스트
	public void UpdateInviteGameFriend() 
	{
		SelectTabSetting(2);
		
		//-- 초기화
		ClearFriendItemList();
		
		// A plain invite load leaves this flag false; ShowReqAckList sets it to true before
		// loading the same data.
		m_bWaitTabCheck = false;

		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_FRIEND_INVITE(
			CreateEventDelegate(this, "UpdateMenuInfo")			
		));		
	}

	// 친구 정렬 알고리즘 수행
	public int CompareFriend(Transform vTr1, Transform vTr2)
	{
		TM_FriendItemCtrl pFriend1 = vTr1.GetComponent<TM_FriendItemCtrl>();
		// A transform without TM_FriendItemCtrl compares as equal (0) to the other item.
		if(pFriend1==null)
			return 0;
		
		TM_FriendItemCtrl pFriend2 = vTr2.GetComponent<TM_FriendItemCtrl>();
		if(pFriend2==null)
			return 0;

		switch(m_eCompareType)
		{
			// 시간
			case TM_FriendListSortType.date :
			{
				// Date sorts in ascending order of login date. Name sorting uses string.CompareTo,
				// which is culture-sensitive.
				return  pFriend1.a_iLoginDate.CompareTo(pFriend2.a_iLoginDate);
			}
			// 이름
			case TM_FriendListSortType.name :
			{
				return pFriend1.a_strFriendName.CompareTo(pFriend2.a_strFriendName);
			}
			// 레벨
			case TM_FriendListSortType.level :
			{				
				// The operands are swapped so that higher levels come first. For level 30 against
				// level 12, 12.CompareTo(30) gives -1, which places 30 first.
				return pFriend2.a_iLevel.CompareTo(pFriend1.a_iLevel);
			}	
		}
		
		// This is reached only for a sort type not handled above, and it ranks the first item
		// after the second.
		return 1;
	}

	// 수락 대기
	public void OnClickAcceptWaitButton()
	{
		// 같은 버튼 클릭시 리턴
		if(m_vMakeGameFriendTabTypeSprite[0].isActiveAndEnabled == true)
			return;

		// Sprite 0 is active only while accept-wait is selected, so the guard above prevents
		// reloading the list that is already shown.
		ShowReqAckList(TM_MakeFriendTabType.tm_accept);	
	}

	// 요청 대기
	public void OnClickReqWaitButton()
	{
		// 같은 버튼 클릭시 리턴.
		if(m_vMakeGameFriendTabTypeSprite[1].isActiveAndEnabled == true)
			return;
		
		ShowReqAckList(TM_MakeFriendTabType.tm_req);	
	}

	// 요청/수락 대기 목록 표시
	private void ShowReqAckList(TM_MakeFriendTabType eType)
	{		
		m_bWaitTabCheck = true;

		UpdateMakeFriendTabType(eType);
		
		// 게임친구 목록 전부 제거
		ClearFriendList(m_vSentFriendItemList);
		
		// 스크롤 초기화
		m_vMakeGameFriendLeftScrollView.ResetPosition();
		// After the scroll view is reset, its panel clip offset and transform are zeroed so the
		// rebuilt list starts at the top.
		m_vMakeGameFriendLeftScrollViewPanel.clipOffset = Vector2.zero;
		m_vMakeGameFriendLeftScrollView.transform.localPosition = Vector3.zero;
		
		// 게임친구 요청/수락 대기 목록 출력
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_FRIEND_INVITE(
			CreateEventDelegate(this, "UpdateMenuInfo")			
		));			
	}

	// 버튼 모드
	public void UpdateMakeFriendTabType(TM_MakeFriendTabType eType)
	{
		// This toggles which of the two marker sprites is active and swaps the action label's
		// localization key. Any other tab type changes nothing.
		switch(eType)
		{		
			// 수락 대기 모드.
			case TM_MakeFriendTabType.tm_accept :
			{
				// 수락대기 선택
				m_vMakeGameFriendTabTypeSprite[0].gameObject.SetActive(true);
				// 보냄대기 선택
				m_vMakeGameFriendTabTypeSprite[1].gameObject.SetActive(false);
				
				ResetLocalizeKEY(m_vMakeGameFriendActionLabel, "text_key_accept_wait");
				break;
			}
			// 보냄 대기 모드.
			case TM_MakeFriendTabType.tm_req :
			{
				// 수락대기 선택
				m_vMakeGameFriendTabTypeSprite[0].gameObject.SetActive(false);
				// 보냄대기 선택
				m_vMakeGameFriendTabTypeSprite[1].gameObject.SetActive(true);
				ResetLocalizeKEY(m_vMakeGameFriendActionLabel, "text_key_send_wait");
				break;
			}		
		}		
	}

	// 탭을 누를 때 친구 카운트 0로 초기화
	public void UpdateFriendListDefaultCount(TM_MakeFriendTabType eType)
	{
		// Accept-wait zeroes the request/accept count label, while request-wait zeroes the friend
		// list count label.
		switch(eType)
		{		
			// 수락 대기 모드.
			case TM_MakeFriendTabType.tm_accept :
			{
				ResetFormatKEY(m_vMakeGameFriendCountLabel, "text_key_friend_max_count", 0);
				break;
			}
			// 보냄 대기 모드.
			case TM_MakeFriendTabType.tm_req :
			{
				ResetFormatKEY(m_vGameFriendListFriendCountLabel, "text_key_friend_max_count", 0);
				break;
			}		
		}	
	}

	public UISprite[] a_vMakeGameFriendTabTypeSprite
	{
		get { return m_vMakeGameFriendTabTypeSprite; }
	}

	/// <summary>
	/// The flag is false after UpdateInviteGameFriend and true after ShowReqAckList, and outside
	/// code can read or overwrite it.
	/// </summary>
	public bool a_bWaitTabCheck
	{
		get { return m_bWaitTabCheck; }
		set { m_bWaitTabCheck = value; }
	}
}
