/*
 * Drives the town lobby screen: on start it resets session state, builds the NPC preparation
 * popups, reopens whatever content a retry flag or mission shortcut asks for, then runs a chain of
 * server calls that ends with downloading localization and package banner images. Each preparation
 * popup has a Begin/End pair that switches the top menu style, the penalty check and the touch
 * raycaster. Viewing another player builds a temporary character from chart data and hands it to
 * the user information panel, and UserInfoEnd undoes those changes. Coroutines keep the free-item
 * countdown, the plunder timer and the rotating banner current, and the back button closes one
 * open element per press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class TM_SquareUI : TM_UIBaseMMO
{
	#region INSPECTOR_VARIABLES

	/// <summary>
	/// Inspector reference to the chat pop-up object; nothing in this class reads it.
	/// </summary>
	public GameObject m_vChatPopUpUI;
	#endregion INSPECTOR_VARIABLES

	#region UNITY_INSPECTOR_FUNCTIONS
	/// <summary>
	/// Runs before Start: clears bots, resets the network map ID and the current stage ID to 0, and
	/// hides every event button until LoadRemoteAssets has given them textures.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		TM_ResMGR.a_inst.ClearBOTs();
		TM_ResMGR.a_inst.a_vNetworkCtrl.ResetMapID(0);
		TM_ResMGR.a_inst.a_iCurrentStageID = 0;

		// Each event button's texture sits one level below the object that is shown or hidden, so
		// the parent is what gets deactivated here and what ResetPackageBtn reactivates later.
		for (int i = 0; i < m_vEventBtnTexture.Length; i++)
			m_vEventBtnTexture[i].transform.parent.gameObject.SetActive(false);

		m_bUseBack = true;
	}
	
	/// <summary>
	/// Banner textures are created at runtime by LoadRemoteAssets and assigned as mainTexture, so
	/// they are destroyed here with allowDestroyingAssets set to true; otherwise they would outlive
	/// the screen.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The inspector array may be unset, in which case there are no runtime textures to
		// release.
		if (m_vEventBtnTexture == null)
			return;

		for (int i = 0; i < m_vEventBtnTexture.Length; i++)
		{
			if (m_vEventBtnTexture[i] != null && m_vEventBtnTexture[i].mainTexture != null)
			{
				DestroyImmediate(m_vEventBtnTexture[i].mainTexture, true);
				m_vEventBtnTexture[i].mainTexture = null;
			}
		}
	}

	/// <summary>
	/// Runs every frame after the base update, so the day/night switch follows the device clock and
	/// the hot-time control refreshes continuously.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		ResetDayEffect();
		ResetEvent();
	}
	#endregion UNITY_INSPECTOR_FUNCTIONS

	#region ABSTRACT_FUNCTIONS

	/// <summary>
	/// Order matters here: the session and main character are set up first, the popup menus are
	/// built next, and only then can RetryDungeonCheck and InitDirectArchive open a popup, because
	/// those look the popups up by index.
	/// </summary>
	protected override void Start()
	{
		TM_ResMGR.a_inst.KLJLPIOIPRQWJFLAJ45654897713URQO();

		base.Start();

		if (m_vChampionCTRL)
		{
			m_vChampionCTRL.ResetSculpture(m_vCamera3D, m_vTopMenu, true);
		}
		
		// The joystick's button base is hidden in town whenever it exists.
		if(m_vNetstick.a_vJoystickCtrl != null && m_vNetstick.a_vJoystickCtrl.a_vButtonBase != null)
			m_vNetstick.a_vJoystickCtrl.a_vButtonBase.SetActive(false);

		m_vNetstick.ResetUseNET(true);

		InitMainChar(Vector3.zero, Vector3.zero);
		InitGameSession();

		// Builds one popup per preparation menu under the root UI and keeps it hidden; entries
		// whose prefab path is null or empty are skipped, so their slots in m_vPopupMenus stay
		// null and GetPopupMenu returns null for them.
		for (int i = 0; i < (int)TM_NpcPrepareMenu.Count; ++i)
		{
			if (string.IsNullOrEmpty(m_strNpcPopupPrefabs[i])) continue;

			m_vPopupMenus[i] = AddDynamicUI(m_strNpcPopupPrefabs[i], m_vRootUI.transform);
			if(null != m_vPopupMenus[i])
				m_vPopupMenus[i].SetActive(false);
		}

		RetryDungeonCheck();
		InitDirectArchive();
		InitChatPreView();

		ResetMysteryBoxLabel();

		// The tutorial result is kept so the community page below is opened only when no tutorial
		// started.
		bool bResult = TM_TutorialMGR.a_inst.StartTutorial();

		m_vJoyStickCtrl = m_vGameUIs.GetComponentInChildren<TM_JoystickCtrl>();
		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.Initialize(m_vJoyStickCtrl, this);

		TM_ShiftItemMGR.a_inst.DoOpenShiftCtrl(null);

		// The cafe-open flag is one-shot: it is cleared even when the tutorial suppresses opening
		// the page.
		if (TM_ResMGR.a_inst.m_bCafeOpenCheck)
		{
			TM_ResMGR.a_inst.m_bCafeOpenCheck = false;

			if(!bResult)
				OpenNaverCafe();
		}

		if (TM_MissionMGR.a_inst.CheckAttendReward())
			OpenAttendPopup();

		// Auto-play is switched off for the main character whenever the town loads.
		m_vMainChar.a_vCharacterDB.a_eAutoType = TM_AutoPlayType.none;

		DailyMissionCheck();
		CheckContinuityExploreRsult();
		SuccessKickMessage();
		SkillNewCheck();

		// Reflects the static new-skill flag onto the top menu's Skill entry.
		if (m_vTopMenu != null)
			m_vTopMenu.SetNewObject(TM_TopMenuCtrl.TM_MenuGameObjects.Skill, TM_UIBase.m_bNewSkillCheck);

		TM_BuffMGR.a_inst.Init(m_vTopMenu.a_vBuffUI);

		// InitCallAPI runs its server calls in sequence, while ResetBanner rotates the package
		// banner every three minutes for as long as the screen lives.
		StartCoroutine(InitCallAPI());
		StartCoroutine(ResetBanner());
	}

	/// <summary>
	/// Each yield waits for one server call to finish before the next begins. The button-image call
	/// finishes through OnLoadButtonImgComplete, which starts LoadRemoteAssets, so banners fill in
	/// while the buff and champion calls continue.
	/// </summary>
	public IEnumerator InitCallAPI()
	{
		yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD(CreateEventDelegate(this, "ResetGuildInfo")));
		yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_BUTTON_IMG(CreateEventDelegate(this, "OnLoadButtonImgComplete"), true));

		TM_IAPPurchaseMGR.a_inst.LoadLocalReceipt(false);

		yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_BUFF());

		// When the champion control is in use, its sculpture collider is disabled before loading;
		// the extra info call runs only when canParseRemain allows it and ends in
		// ResetChampionSculpture.
		if (m_vChampionCTRL.UseChampionCtrl)
		{
			m_vChampionCTRL.a_bSculptureColliderEnable = false;
			yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_ARENA_CHAMPION());
			if (m_vChampionCTRL != null && m_vChampionCTRL.canParseRemain)
				yield return StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_LOAD_ARENA_CHAMPION_INFO(m_vChampionCTRL.a_btGameDB.ToString(), m_vChampionCTRL.a_lCharNo, CreateEventDelegate(this, "ResetChampionSculpture")));
		}

		// The plunder-end flag on the territory config is consumed here so the plunder manager is
		// reset once per flag.
		if (TM_AccountMGR.a_inst.a_vTerritoryConfig != null && TM_AccountMGR.a_inst.a_vTerritoryConfig.a_bPlunderEndCheck)
		{
			TM_AccountMGR.a_inst.a_vTerritoryConfig.a_bPlunderEndCheck = false;
			ResetPlunderMGR();
		}
	}

	/// <summary>
	/// Builds the champion's statue: a character DB is created from the class chart, the sculpture
	/// model is spawned under the champion control, and scale and height offset come from the
	/// tables below.
	/// </summary>
	private void ResetChampionSculpture()
	{
		if (m_vChampionCTRL == null)
			return;

		TM_CharacterDB vCharDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)m_vChampionCTRL.a_eClassType));

		// m_iSpawnAnimID is set to 110 for this spawn and the saved value is put back once a unit
		// is found.
		int iSave = m_iSpawnAnimID;
		m_iSpawnAnimID = 110;
		GameObject vOBJ = CreateOBJ(TM_ResMGR.a_inst.Load<GameObject>(vCharDB.a_strSculptureModel), m_vChampionCTRL.transform);
		TM_UnitBase vUnitBase = (vOBJ == null) ? null : vOBJ.GetComponentInChildren<TM_UnitBase>();
		// If the spawned object has no unit component, the object is destroyed and no sculpture is
		// shown.
		if (vUnitBase == null)
		{
			Destroy(vOBJ);
			return;
		}

		TM_CharacterCtrl vCharCtrl = vUnitBase as TM_CharacterCtrl;

		m_iSpawnAnimID = iSave;

		// Both tables are indexed by the champion's class type; for example, index 1 gives a scale
		// of 1.5 and a vertical offset of 0.0, index 2 gives 1.8 and -0.2.
		float[] fScaleTable = new float[(int)TM_ChampionSculptureCtrl.TM_RankingType.count]
		{
			1f, 1.5f, 1.8f, 1.8f
		};

		float[] fYposTable = new float[(int)TM_ChampionSculptureCtrl.TM_RankingType.count]
		{
			0.3f, 0.0f, -0.2f, 0.0f
		};
		m_vChampionCTRL.ResetChampionSculture(vCharCtrl, vCharDB, fScaleTable[(int)m_vChampionCTRL.a_eClassType], fYposTable[(int)m_vChampionCTRL.a_eClassType]);
	}

	/// <summary>
	/// Callback of the button-image server call: shows a wait popup and passes it to
	/// LoadRemoteAssets, which closes it when it is done.
	/// </summary>
	private void OnLoadButtonImgComplete()
	{
		GameObject vWaitUI = BeginWaitUI("Prefabs/Base/UI/Common/popup_wait");
		StartCoroutine(LoadRemoteAssets(vWaitUI));
	}

	/// <summary>
	/// Loads localization first, then package button images. Each asset comes from the web when the
	/// server version is newer than the stored one or the cached file is missing, otherwise from
	/// the local cache. Stored versions that were raised are written to the local config once at
	/// the end.
	/// </summary>
	private IEnumerator LoadRemoteAssets(GameObject vWaitUI)
	{
		#region LOCALIZATION
		int iVersion = TM_ShopMGR.a_inst.GetWebDownVER(TM_WebDownloadType.localization);
		int iCount = 0;
		Dictionary<int, TM_ShopBase> dicITEMs = new Dictionary<int, TM_ShopBase>();
		List<Object> vASSETs = new List<Object>();
		bool bNeedToSAVE = false;

		// With no localization entry, the localization step is skipped and only button images are
		// handled.
		if (TM_ShopMGR.a_inst.a_vLocalization != null)
		{
			if (TM_ShopMGR.a_inst.a_vLocalization.a_iVersion > iVersion || !System.IO.File.Exists(TM_ResMGR.a_strShopBannerPath + TM_ResMGR.GetRemoteAssetName(TM_ShopMGR.a_inst.a_vLocalization.a_strFileName)))
			{
				yield return TM_ResMGR.a_inst.LoadRemoteAssetFromWWW(vASSETs, TM_ShopMGR.a_inst.a_vLocalization);
				if (TM_ShopMGR.a_inst.a_vLocalization.a_iVersion > iVersion)
				{
					TM_ShopMGR.a_inst.SetWebDownVER(TM_WebDownloadType.localization, TM_ShopMGR.a_inst.a_vLocalization.a_iVersion);
					bNeedToSAVE = true;
				}
			}
			else
			{
				yield return TM_ResMGR.a_inst.LoadRemoteAssetFromLocal(vASSETs, TM_ShopMGR.a_inst.a_vLocalization);
			}

			// Only the first loaded asset is used, and only when it is a TextAsset; its CSV is
			// merged into Localization.
			if (vASSETs.Count > 0 && vASSETs[0] != null)
			{
				TextAsset vData = vASSETs[0] as TextAsset;
				if (vData != null)
					Localization.LoadCSV(vData, true);
			}
		}
		#endregion LOCALIZATION

		#region BUTTON_IMAGE
		// iVersion is read once before the loop, so every button image is compared with the
		// version stored at that moment.
		iVersion = TM_ShopMGR.a_inst.GetWebDownVER(TM_WebDownloadType.button_img);
		// Collects enabled package shop entries that have a SKU, keyed by shop ID; a repeated ID
		// keeps the first entry.
		foreach(TM_ShopBase vShop in TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.package])
		{
			if (vShop == null || vShop.a_vShopData == null || !vShop.a_vShopData.a_bEnable || string.IsNullOrEmpty(vShop.a_vShopData.a_strSKU)) continue;
			if (!dicITEMs.ContainsKey(vShop.a_vShopData.a_iID))
				dicITEMs.Add(vShop.a_vShopData.a_iID, vShop);
		}

		// m_vEnablePackage maps each button image's link index to its download data, limited to
		// images linked to one of the collected packages; ResetPackageBtn reads it later.
		m_vEnablePackage.Clear();
		foreach(TM_WebDownData vData in TM_ShopMGR.a_inst.a_vButtonImage)
		{
			if (dicITEMs.ContainsKey(vData.a_iLinkIndex))
				m_vEnablePackage.Add(vData.a_iLinkIndex, vData);
		}

		foreach (TM_WebDownData vData in TM_ShopMGR.a_inst.a_vButtonImage)
		{
			if (vData == null || !dicITEMs.ContainsKey(vData.a_iLinkIndex)) continue;

			// Images are assigned to event buttons in order; once every button slot has a texture,
			// remaining images are ignored.
			if (iCount >= m_vEventBtnTexture.Length)
				break;

			// The list is reused per image, so it is cleared before each load and index 0 holds
			// that image's asset.
			vASSETs.Clear();
			if (vData.a_iVersion > iVersion || !System.IO.File.Exists(TM_ResMGR.a_strShopBannerPath + TM_ResMGR.GetRemoteAssetName(vData.a_strFileName)))
			{
				yield return TM_ResMGR.a_inst.LoadRemoteAssetFromWWW(vASSETs, vData);
				if (vData.a_iVersion > iVersion)
				{
					TM_ShopMGR.a_inst.SetWebDownVER(TM_WebDownloadType.button_img, vData.a_iVersion);
					bNeedToSAVE = true;
				}
			}
			else
			{
				yield return TM_ResMGR.a_inst.LoadRemoteAssetFromLocal(vASSETs, vData);
			}

			if (vASSETs.Count > 0 && vASSETs[0] != null)
			{
				Texture vTexture = vASSETs[0] as Texture;
				if (vTexture != null)
				{
					// The banner control records the package link index, which is how
					// ResetPackageBtn later matches a button to its package.
					TM_ShopBannerCtrl vBannerCtrl = m_vEventBtnTexture[iCount].GetComponent<TM_ShopBannerCtrl>();

					if (vBannerCtrl != null)
						vBannerCtrl.a_iBannerIndex = vData.a_iLinkIndex;

					UILocalize vLZ = m_vEventBtnText[iCount].GetComponent<UILocalize>();
					if (vLZ)
						ResetLocalizeKEY(vLZ, vData.a_strLabelKey);
					m_vEventBtnTexture[iCount].mainTexture = vTexture;
					// The slot counter advances only when a texture actually loaded, so a failed
					// image does not leave an empty button between filled ones.
					iCount++;
				}
			}
		}

		dicITEMs.Clear();

		// Once textures are in place, one banner is picked for display and the free-pick countdown
		// is started or reset.
		ResetPackageBtn();
		ResetFreePickTime();

		#endregion BUTTON_IMAGE

		if (bNeedToSAVE)
			TM_ResMGR.a_inst.SaveLocalConfig(TM_ResMGR.a_iBundleVersion);

		DestroyUI(vWaitUI);
	}

	/// <summary>
	/// Opens the options screen with all options enabled.
	/// </summary>
	public void OpenOption()
	{
		OptionSettingOpen(TM_UseOption.Count, TM_UseOption.AllUse);
	}

	/// <summary>
	/// Creates the friend screen only once; while m_vFriendScreen is set, further calls do nothing.
	/// FriendScreenEnd destroys it and clears the field so it can be created again.
	/// </summary>
	public void OpenFriendScreenButtonSet()
	{
		if (null == m_vFriendScreen)
		{
			GameObject vUI = AddDynamicUI("Prefabs/UI/Common/popup_friendscreen", a_vPopupUIs.transform);

			if (vUI == null)
				return;

			m_vFriendScreen = vUI.GetComponent<TM_FriendScreenCtrl>();
			m_vTopMenu.a_eMenuType = TM_MenuStyle.Friend;
			m_vTopMenu.ResetMenuStyle();
		}
	}
	#endregion ABSTRACT_FUNCTIONS

	#region PRIVATE

	// UNITY_INSPECTOR_VARIABLES
	[SerializeField]
	protected UnityEngine.GameObject m_vChatPreview = null;

	[SerializeField]
	protected UnityEngine.GameObject[] m_vContentsGroupSet = null;

	[SerializeField]
	protected UnityEngine.GameObject[] m_vContentsButton = null;

	[SerializeField]
	protected UITweener[] m_vUserInfoTweener = null;

	[SerializeField]
	protected UnityEngine.GameObject[] m_vUserInfoLayer = null;

	[SerializeField]
	protected TM_UserRaycastCtrl m_vUserRaycastCtrl = null;

	[SerializeField]
	protected UnityEngine.GameObject m_vMainOutlineIcon = null;

	[SerializeField]
	protected UnityEngine.GameObject m_vMainOutlineIconCount = null;

	[SerializeField]
	protected UILabel m_vMainOutlineIconCountLabel = null;

	[SerializeField]
	protected UnityEngine.GameObject[] m_vOutlineIcon = null;

	[SerializeField]
	protected UnityEngine.GameObject[] m_vOutlineIconCount = null;

	[SerializeField]
	protected UILabel[] m_vOutlineIconCountLabel = null;

	[SerializeField]
	protected UITexture[] m_vEventBtnTexture = null;

	[SerializeField]
	protected UILabel[] m_vEventBtnText = null;

	[SerializeField]
	protected UILabel m_vFreeItemlabel = null;

	[SerializeField]
	protected UIEventTrigger[] m_vRTDuelInviteEvent = null;

	[SerializeField]
	protected UnityEngine.GameObject m_vRTDuelInviteMSG = null;

	[SerializeField]
	protected UILabel m_vRTDuelnviteMSGLabel = null;

	[SerializeField]
	protected GameObject[] m_vMysteryBoxPriceICONs = null;

	[SerializeField]
	protected UILabel m_vMysteryBoxPrice = null;

	[SerializeField]
	protected GameObject m_vMysteryBoxOutLine = null;

	[SerializeField]
	protected GameObject[] m_vPlunderBtn = null;

	[SerializeField]
	protected UILabel m_vPlunderEndTimeLabel = null;

	[SerializeField]
	protected GameObject m_vPlunderEndOutline = null;

	[SerializeField]
	protected UnityEngine.GameObject[] m_vParticleEffect = null;

	[SerializeField]
	protected UnityEngine.GameObject[] m_vTownWeather = null;

	[SerializeField]
	protected UnityEngine.GameObject[] m_vContentsMove = null;

	[SerializeField]
	protected GameObject m_vAcceptInvite = null;

	[SerializeField]
	protected TM_HottimeCtrl m_vHottimeCtrl = null;

	[SerializeField]
	protected TM_ChampionSculptureCtrl m_vChampionCTRL = null;

	// PRIVATE_VARIABLES
	protected TM_JoystickCtrl m_vJoyStickCtrl = null;
	protected TM_FriendScreenCtrl m_vFriendScreen = null;
	protected bool m_bContentsIconCheck = false;
	protected bool m_bUserInfoFlag = false;
	protected bool m_bRightEnableFlag = false;
	protected bool m_bBottomEnableFlag = false;
	protected bool m_bLobbyStarted = false;
	protected Coroutine m_vCoroutine = null;
	protected Dictionary<int, TM_WebDownData> m_vEnablePackage = new Dictionary<int, TM_WebDownData>();

	// PROTECTED_ARRAYs
	protected GameObject[] m_vPopupMenus = new GameObject[(int)TM_NpcPrepareMenu.Count];

	// PRIVATE_VARIABLEs
	protected string m_strTargetInfoName = string.Empty;

	private int m_iCurrentHideIndex = -1;

	protected enum TM_ContentsObjType
	{
		compass_icon,
		compass_outline,
		item_chest,

		count
	}

	protected enum TM_EventButtonType
	{
		button_1,
		button_2,
		button_3,
		button_4,

		count
	}

	protected enum TM_BotButtonType
	{
		arena,
		battlefield,
		kaya,
		daily,
		stage,
		subjugate,
		raid,
		openbg,
		count,
	}

	protected enum TM_TownParticleType
	{
		info,
		hidemenu,

		count,
	}

	protected enum TM_WeatherType
	{
		morning,
		night,

		count,
	}

	protected enum TM_ContentsMoveNPCType
	{
		dayli,
		adventure,
		guild,
		kaya,
		arena,
		battlefield,
		raid,
		valor

	}

	protected enum TM_PlunderBtnType
	{
		type_base,
		type_end,

		count
	}
	#endregion PRIVATE

	/// <summary>
	/// Flips the given toggle icon by 180 degrees around Z on each click, so two clicks bring it
	/// back.
	/// </summary>
	public void OnClickRightButtonSet(UnityEngine.GameObject vObj)
	{
		if (vObj != null)
			vObj.transform.Rotate(0.0f, 0.0f, 180.0f);
	}

	/// <summary>
	/// Toggles the right-hand content group: every tweener on every group object plays forward when
	/// the flag becomes true and in reverse when it becomes false.
	/// </summary>
	public void OpenRightButtonSet()
	{
		m_bRightEnableFlag = !m_bRightEnableFlag;
		foreach (var child in m_vContentsGroupSet)
		{
			var vTweenerArray = child.GetComponents<UITweener>();
			foreach (var vTween in vTweenerArray)
			{
				if (m_bRightEnableFlag) vTween.PlayForward();
				else vTween.PlayReverse();
			}
		}
	}

	/// <summary>
	/// Same toggle for the bottom buttons; when opening, ResetButtonHottime runs for each forward
	/// tween so the event badges are current as the buttons slide in.
	/// </summary>
	public void OpenBottomButtonSet()
	{
		m_bBottomEnableFlag = !m_bBottomEnableFlag;
		foreach (var child in m_vContentsButton)
		{
			var vTweenerArray = child.GetComponents<UITweener>();
			foreach (var vTween in vTweenerArray)
			{
				if (m_bBottomEnableFlag)
					{ vTween.PlayForward(); ResetButtonHottime(); }
				else vTween.PlayReverse();
			}
		}
	}

	/// <summary>
	/// The last child of each bottom button is taken as its event badge. Every badge is hidden
	/// first, then shown only for stage, subjugate, battlefield and daily when the event manager
	/// returns non-empty contents for that stage type; the other buttons keep their badge hidden.
	/// </summary>
	protected void ResetButtonHottime()
	{
		for (TM_BotButtonType i = TM_BotButtonType.arena; i < TM_BotButtonType.count; i++)
		{
			// Buttons past the end of the inspector array, null buttons and buttons with no
			// children are skipped.
			if ((int)i < m_vContentsButton.Length && m_vContentsButton[(int)i] != null)
			{
				if (m_vContentsButton[(int)i].transform.childCount <= 0) continue;

				var vOBJ = m_vContentsButton[(int)i].transform.GetChild(m_vContentsButton[(int)i].transform.childCount - 1);

				if (vOBJ == null)
					continue;

				var vSprite = vOBJ.GetComponent<UISprite>();

				if (vSprite == null)
					continue;

				vSprite.gameObject.SetActive(false);

				switch (i)
				{
					case TM_BotButtonType.stage:
						vSprite.gameObject.SetActive((string.IsNullOrEmpty(TM_EventMGR.a_inst.GetEventContents(TM_StageType.mission, false))) ? false : true);
						break;

					case TM_BotButtonType.subjugate:
						vSprite.gameObject.SetActive((string.IsNullOrEmpty(TM_EventMGR.a_inst.GetEventContents(TM_StageType.subjugate, false))) ? false : true);
						break;

					case TM_BotButtonType.battlefield:
						vSprite.gameObject.SetActive((string.IsNullOrEmpty(TM_EventMGR.a_inst.GetEventContents(TM_StageType.battlefield, false))) ? false : true);
						break;

					case TM_BotButtonType.daily:
						vSprite.gameObject.SetActive((string.IsNullOrEmpty(TM_EventMGR.a_inst.GetEventContents(TM_StageType.daily, false))) ? false : true);
						break;
				}
			}
		}
	}

	/// <summary>
	/// When user info opens (true), layer 0 is hidden and every other layer is shown; closing
	/// reverses this. The second hide-menu object and the subjugate gold debuff display are hidden
	/// while user info is open.
	/// </summary>
	void UserinfoLayer(bool bActive)
	{
		for (int i = 0; i < m_vUserInfoLayer.Length; i++)
			m_vUserInfoLayer[i].SetActive((i == 0) ? !bActive : bActive);

		m_vHideMenu[1].SetActive(!bActive);

		if (TM_BuffMGR.a_inst.a_vMGRCTRL != null)
		{
			var vBuffBase = TM_BuffMGR.a_inst.a_vMGRCTRL.GetUsingBuff(TM_BuffType.SubjugateGoldDown);
			if (vBuffBase != null && vBuffBase.a_vGoldDebuffDisplayCTRL != null)
				vBuffBase.a_vGoldDebuffDisplayCTRL.gameObject.SetActive(!bActive);
		}
	}

	/// <summary>
	/// Plays the user-info tweeners, the right content group and the hot-time panel's position
	/// tween forward when opening and in reverse when closing.
	/// </summary>
	void UserInfoTweener(bool bInActive)
	{
		if (m_vUserInfoTweener == null)
			return;

		foreach (var vTween in m_vUserInfoTweener)
		{
			if (bInActive) vTween.PlayForward();
			else vTween.PlayReverse();
		}

		// The right-group flag is set to match, so the next OpenRightButtonSet toggles from the
		// state this call left.
		m_bRightEnableFlag = bInActive;

		foreach (var child in m_vContentsGroupSet)
		{
			var vTweenerArray = child.GetComponents<UITweener>();
			foreach (var vTween in vTweenerArray)
			{
				if (m_bRightEnableFlag) vTween.PlayForward();
				else vTween.PlayReverse();
			}
		}

		if (m_vHottimeCtrl)
		{
			var vTP = m_vHottimeCtrl.GetComponent<TweenPosition>();
			if (vTP)
			{
				if (bInActive) vTP.PlayForward();
				else vTP.PlayReverse();
			}
		}
	}

	#region NAVER_CAFE_MOVE

	/// <summary>
	/// Opens a fixed survey address in the external browser.
	/// </summary>
	public void OpenSurvey()
	{
		Application.OpenURL("https://survey.example/form");
	}

	/// <summary>
	/// Opens the content-move popup; if the prefab has no move control, the popup is destroyed at
	/// once. The created popup is kept in m_vContentsMoveObj so the back button can close it.
	/// </summary>
	public void OpenContentsMove()
	{
		GameObject vUI = AddDynamicUI("Prefabs/UI/Common/popup_contents_move", this.a_vPopupUIs.transform);

		if (vUI == null)
			return;

		TM_ContentsMoveCtrl vMoveCTRL = vUI.GetComponent<TM_ContentsMoveCtrl>();

		if (vMoveCTRL == null)
		{
			DestroyUI(vUI);
			return;
		}

		vMoveCTRL.Init();
		m_vContentsMoveObj = vUI;
	}
	#endregion NAVER_CAFE_MOVE

	#region MESSAGE_FUNCTIONS

	/// <summary>
	/// After a successful base login, the top menu shows the host's channel, the lobby-started flag
	/// used by a_bLobbyfirstStarted is set, and the game starts.
	/// </summary>
	public override bool OnSessionLogin(TM_Session vHOST)
	{
		if (!base.OnSessionLogin(vHOST))
		{
			return false;
		}

		m_vTopMenu.ResetChannelID(vHOST);

		m_bLobbyStarted = true;
		OnStartGame();
		TM_FeedbackMGR.a_inst.CheckAlreadyClearUser();

		return true;
	}

	#endregion MESSAGE_FUNCTIONS

	#region OPEN_POPUPS

	public void OnClickChatButton()
	{
		OpenChattingCTRL();
	}
	#endregion OPEN_POPUPS

	#region CALLER_FUNCTIONS

	/// <summary>
	/// Defers opening another player's info to the end of the current frame through InitCharInfo,
	/// with the selected character bound as the delegate's argument.
	/// </summary>
	public void CallUserinfoFunc(TM_CharacterCtrl vSelectCharCtrl)
	{
		StartCoroutine(InitCharInfo(CreateEventDelegate(this, "UserInfoBEGIN", vSelectCharCtrl)));
	}

	protected IEnumerator InitCharInfo(EventDelegate vCallFunction)
	{
		yield return new WaitForEndOfFrame();
		if (vCallFunction != null)
			ExecDelegate(vCallFunction);
	}

	/// <summary>
	/// Builds a viewable copy of another player's character and opens the user information panel.
	/// Returns early without changing anything if the panel is missing or info is already open, so
	/// it cannot stack.
	/// </summary>
	protected void UserInfoBEGIN(TM_CharacterCtrl vSelectCharCtrl)
	{
		if (m_vUserInformationCtrl == null)
			return;

		if (m_bUserInfoFlag == true)
			return;

		UserinfoLayer(true);
		UserInfoTweener(true);

		if (m_vJoyStickCtrl)
			m_vJoyStickCtrl.gameObject.SetActive(false);

		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = false;

		// Finds the class type by testing each class's code against the selected character's class
		// code; if none matches, eType ends at count.
		TM_ClassType eType = TM_ClassType.burster;
		for (; eType < TM_ClassType.count; eType++)
		{
			TM_ClassData vClassData = TM_ClassData.GetClassData(eType);

			if (vClassData.CheckClassCode(vSelectCharCtrl.a_vCharacterDB.a_vClassData.a_iClassCode))
				break;
		}

		TM_CharacterDB vCharDB = null;
		TM_CharacterCtrl vCharCtrl = null;
		if (m_vUserInformationCtrl != null && vSelectCharCtrl != null && vSelectCharCtrl.a_vCharacterDB != null && vSelectCharCtrl.a_vCharacterDB.a_vUnitBaseData != null)
		{
			vCharDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)eType));

			if (vCharDB == null)
				return;

			// Each skill is recreated from the skill chart and given the source skill's learned,
			// equipped and level values, then stats are recomputed so the panel shows the other
			// player's numbers rather than chart defaults.
			foreach (var vSkill in vSelectCharCtrl.a_vCharacterDB.a_dicSKILLs.Values)
			{
				TM_CharSkillBase vLearnSkill = TM_CharSkillBase.CreateSkill<TM_CharSkillBase>(TM_GlobalChartMGR.a_inst.GetData<TM_CharSkillData>(TM_ChartType.CharSkill, vSkill.a_iID));
				vLearnSkill.a_IsLearning = vSkill.a_IsLearning;
				vLearnSkill.a_IsEquip = vSkill.a_IsEquip;

				if (vLearnSkill != null && vSkill.a_iSkillLevel != null)
				{
					for (int i = 0; i < vSkill.a_iSkillLevel.Length; i++)
						vLearnSkill.a_iSkillLevel[i] = vSkill.a_iSkillLevel[i];
					vLearnSkill.UpdateSTATs();
				}
				vCharDB.AddSKILL(vLearnSkill, false);
			}

			// The spawn animation ID is held at 110 only for this CreateUnit call and restored
			// right after it.
			int iSave = m_iSpawnAnimID;
			m_iSpawnAnimID = 110;
			vCharCtrl = CreateUnit(vCharDB, null, TM_UnitType.Char, Vector3.zero, Vector3.zero, Vector3.zero, true) as TM_CharacterCtrl;
			m_iSpawnAnimID = iSave;

			if (vCharCtrl == null)
				return;

			// The copy is not placed on the nav mesh; it takes the source character's experience,
			// nickname, guild name and guild symbol.
			vCharCtrl.a_bUseNavMesh = false;
			vCharDB.a_lEXP = vSelectCharCtrl.a_vCharacterDB.a_lEXP;
			vCharCtrl.a_strNickName = vSelectCharCtrl.a_strNickName;
			vCharCtrl.a_strGuildName = vSelectCharCtrl.a_strGuildName;
			vCharCtrl.a_iGuildSymbolID = vSelectCharCtrl.a_iGuildSymbolID;

			m_vUserInformationCtrl.Begin(vSelectCharCtrl.a_vCharacterDB.a_vGEARs, eType, vCharDB, vCharCtrl, vSelectCharCtrl.a_lUnitID, CreateEventDelegate(this, "UserInfoEnd"));
		}

		// From here on the top menu is switched to the user-info style with the duel action and a
		// close button that calls UserInfoEnd.
		m_bUserInfoFlag = true;
		m_vTopMenu.a_eMenuType = TM_MenuStyle.UserInfo;
		m_vTopMenu.UserInfoActionButtonEnable(true, TM_DetailInfoUserActionType.DuelPvp);
		m_vTopMenu.SetCharacterDetialInfoClose(new EventDelegate[] 
		{
			CreateEventDelegate(this, "UserInfoEnd")
		});

		m_vTopMenu.a_vUserCtrl = vCharCtrl;
		m_vTopMenu.ResetMenuStyle();

		OnSwitchParticle(TM_TownParticleType.info);

		if (TM_EventMGR.a_inst.a_fGoldDebuffTime > 0.0f)
			m_vTopMenu.a_bPenaltyCheck = false;

		// The compass icon's visibility is remembered in m_bContentsIconCheck so UserInfoEnd can
		// show it again; the item chest is hidden regardless.
		if (m_vContentsMove[(int)TM_ContentsObjType.compass_icon].activeSelf)
		{
			m_bContentsIconCheck = true;
			m_vContentsMove[(int)TM_ContentsObjType.compass_icon].SetActive(false);
		}

		if (m_vContentsMove[(int)TM_ContentsObjType.item_chest] != null)
			m_vContentsMove[(int)TM_ContentsObjType.item_chest].SetActive(false);

		UserActionCheck(vSelectCharCtrl.a_strNickName);
	}

	/// <summary>
	/// Same flow as UserInfoBEGIN but from supplied gear, skills and profile data; the unit ID
	/// passed to the panel is 0, and the menu style chooses which screen the close button returns
	/// to.
	/// </summary>
	public void ShowUserInfo(TM_GearItem[] vGEARs, TM_CharSkillBase[] vSkill, long lExp, string strTargetName, string strGuildName, int iGuildSymbol, TM_ClassType eType, TM_MenuStyle eMenuStyle, bool bTopMenuAction, GameObject vDisableUI = null)
	{
		if (m_vUserInformationCtrl == null)
			return;

		if (m_bUserInfoFlag == true)
			return;

		UserinfoLayer(true);
		UserInfoTweener(true);
		if (null != vDisableUI)
			vDisableUI.SetActive(false);

		if (m_vJoyStickCtrl)
			m_vJoyStickCtrl.gameObject.SetActive(false);

		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = false;

		TM_CharacterDB vCharDB = null;
		TM_CharacterCtrl vCharCtrl = null;
		if (m_vUserInformationCtrl != null && vGEARs != null)
		{
			vCharDB = TM_UnitBaseDB.CreateUnitBaseDB<TM_CharacterDB>(TM_GlobalChartMGR.a_inst.GetData<TM_ClassData>(TM_ChartType.GlobalStart, (int)eType));

			if (vCharDB == null)
				return;

			// Skills are added as given, without copying or recomputing them.
			for (int i = 0; i < vSkill.Length; i++)
				vCharDB.AddSKILL(vSkill[i], false);

			int iSave = m_iSpawnAnimID;
			m_iSpawnAnimID = 110;
			vCharCtrl = CreateUnit(vCharDB, null, TM_UnitType.Char, Vector3.zero, Vector3.zero, Vector3.zero, true) as TM_CharacterCtrl;
			m_iSpawnAnimID = iSave;

			if (vCharCtrl == null)
				return;

			vCharCtrl.a_bUseNavMesh = false;
			vCharDB.a_lEXP = lExp;
			vCharCtrl.a_strNickName = strTargetName;
			vCharCtrl.a_strGuildName = strGuildName;
			vCharCtrl.a_iGuildSymbolID = iGuildSymbol;

			m_vUserInformationCtrl.Begin(vGEARs, eType, vCharDB, vCharCtrl, 0L, CreateEventDelegate(this, "UserInfoEnd"));
		}

		m_bUserInfoFlag = true;
		m_vTopMenu.a_eMenuType = eMenuStyle;
		m_vTopMenu.a_vUserCtrl = vCharCtrl;

		OnSwitchParticle(TM_TownParticleType.info);

		List<EventDelegate> vDelegate = new List<EventDelegate>();
		// Only these four styles register a close delegate; for any other style
		// SetCharacterDetialInfoClose is not called.
		switch (eMenuStyle)
		{
		case TM_MenuStyle.FriendInfoClose:
			vDelegate.Add(CreateEventDelegate(this, "CloseFriendInfo"));
			break;

		case TM_MenuStyle.ArenaUserDetialInfo:
			vDelegate.Add(CreateEventDelegate(this, "CloseArenaUserDetailInfo"));
			break;

		case TM_MenuStyle.RaidDungeonClose:
			vDelegate.Add(CreateEventDelegate(this, "CloseRaidFriendInfo"));
			break;

		case TM_MenuStyle.RankingInfoClose:
			vDelegate.Add(CreateEventDelegate(this, "CloseRankingInfo"));
			break;
		}

		if (0 < vDelegate.Count)
			m_vTopMenu.SetCharacterDetialInfoClose(TM_Util.ListToArray<EventDelegate>(vDelegate));

		m_vTopMenu.ResetMenuStyle();

		if (TM_EventMGR.a_inst.a_fGoldDebuffTime > 0.0f)
			m_vTopMenu.a_bPenaltyCheck = false;

		if (m_vContentsMove[(int)TM_ContentsObjType.compass_icon].activeSelf)
		{
			m_bContentsIconCheck = true;
			m_vContentsMove[(int)TM_ContentsObjType.compass_icon].SetActive(false);
		}

		if (m_vContentsMove[(int)TM_ContentsObjType.item_chest] != null)
			m_vContentsMove[(int)TM_ContentsObjType.item_chest].SetActive(false);

		UserActionCheck(strTargetName);
		// Passing false disables the top menu's add-friend action; passing true leaves the action
		// buttons as UserActionCheck set them.
		if(!bTopMenuAction)
			m_vTopMenu.UserInfoActionButtonEnable(bTopMenuAction, TM_DetailInfoUserActionType.AddFriend);
	}

	/// <summary>
	/// Remembers the target name for FindFriend and hides the user action buttons when the target
	/// is the player's own nickname.
	/// </summary>
	void UserActionCheck(string strName)
	{
		m_strTargetInfoName = strName;
		m_vTopMenu.SetUserAction((strName == TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strNickName) ? false : true);
	}

	/// <summary>
	/// Stores the name in the static find target before starting the friend search call with the
	/// account's game DB and that name.
	/// </summary>
	public void FindFriend()
	{
		TM_GameMGR.a_strFindTargetName = m_strTargetInfoName;
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDFIND(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strGameDB, m_strTargetInfoName));
	}

	public void AddFriend(long lFriendID)
	{
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_FRIENDINVITE_GAME(0, lFriendID));
	}

	/// <summary>
	/// Each close method below first calls UserInfoEnd, which resets the top menu to Lobby, then
	/// switches the style again and reshows the screen the info was opened from.
	/// </summary>
	public void CloseFriendInfo()
	{
		UserInfoEnd();

		m_vTopMenu.a_eMenuType = TM_MenuStyle.Friend;
		m_vTopMenu.ResetMenuStyle();

		if (null != m_vFriendScreen)
			m_vFriendScreen.gameObject.SetActive(true);
	}

	public void CloseArenaUserDetailInfo()
	{
		this.UserInfoEnd();

		// If the arena popup does not exist, the top menu stays in the Lobby style set by
		// UserInfoEnd.
		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Arena);

		if (vOBJ == null)
			return;

		m_vTopMenu.a_eMenuType = TM_MenuStyle.ArenaPrepare;
		m_vTopMenu.ResetMenuStyle();
		vOBJ.SetActive(true);
	}

	public void CloseRaidFriendInfo()
	{
		UserInfoEnd();

		m_vTopMenu.a_eMenuType = TM_MenuStyle.RaidDungeonPrepare;
		m_vTopMenu.ResetMenuStyle();

		if (null != m_vPopupMenus[(int)TM_NpcPrepareMenu.Raid])
			m_vPopupMenus[(int)TM_NpcPrepareMenu.Raid].SetActive(true);
	}

	public void CloseRankingInfo()
	{
		UserInfoEnd();

		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();

		if (null != a_vTotalRankingCTRL)
			a_vTotalRankingCTRL.gameObject.SetActive(true);
	}

	/// <summary>
	/// Undoes what UserInfoBEGIN and ShowUserInfo changed: layers and tweens, penalty check,
	/// compass, joystick, raycaster, item chest, top menu style, and the panel itself. Clearing
	/// m_bUserInfoFlag last allows info to be opened again.
	/// </summary>
	public void UserInfoEnd()
	{
		UserinfoLayer(false);
		UserInfoTweener(false);

		if (TM_EventMGR.a_inst.a_fGoldDebuffTime > 0.0f)
			m_vTopMenu.a_bPenaltyCheck = true;

		if(m_bContentsIconCheck)
			m_vContentsMove[(int)TM_ContentsObjType.compass_icon].SetActive(true);

		if (null != m_vJoyStickCtrl)
			m_vJoyStickCtrl.gameObject.SetActive(true);

		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = true;

		if (m_vContentsMove[(int)TM_ContentsObjType.item_chest] != null)
			m_vContentsMove[(int)TM_ContentsObjType.item_chest].SetActive(true);

		m_vTopMenu.UserInfoActionButtonEnable(false, TM_DetailInfoUserActionType.DuelPvp);
		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();

		if (m_vUserInformationCtrl != null)
			m_vUserInformationCtrl.End();
		m_bUserInfoFlag = false;
	}

	/// <summary>
	/// Destroys the friend screen created by OpenFriendScreenButtonSet and clears the field, then
	/// returns the top menu to Lobby and re-enables touch raycasts.
	/// </summary>
	public void FriendScreenEnd()
	{
		DestroyUI(m_vFriendScreen.gameObject);
		m_vFriendScreen = null;

		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();

		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = true;
	}
	#endregion CALLER_FUNCTIONS

	#region PREPARE_FUNCTIONS

	/// <summary>
	/// Every Begin method below sets its menu style and turns the penalty check off, shows its
	/// popup, clears the raycaster's pending direction and disables it so taps do not move the
	/// character, then initialises the popup with a callback to the matching End method. The End
	/// methods set Lobby, turn the penalty check back on, hide the popup and re-enable the
	/// raycaster.
	/// </summary>
	public void DayDungeonPrepareBegin()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.DaliyDungeonPrepare;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = false;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Dayli);

		if (vOBJ == null)
			return;

		vOBJ.SetActive(true);

		TM_DayDungeonCtrl vCTRL = vOBJ.GetComponent<TM_DayDungeonCtrl>();
		// If the popup has no day dungeon control, it stays visible but the raycaster is left
		// enabled and no init runs.
		if (vCTRL == null)
			return;
		if (m_vUserRaycastCtrl)
		{
			m_vUserRaycastCtrl.ReleaseDIR();
			m_vUserRaycastCtrl.enable = false;
		}
		vCTRL.Init(CreateEventDelegate(this, "DayDungeonPrepareEnd"));
	}

	public void DayDungeonPrepareEnd()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = true;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Dayli);

		if (vOBJ != null)
			vOBJ.SetActive(false);
		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = true;
	}

	public void RaidPrepareBegin()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.RaidDungeonPrepare;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = false;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Raid);

		if (vOBJ == null)
			return;

		vOBJ.SetActive(true);
		TM_RaidPrepareCtrl vCTRL = vOBJ.GetComponent<TM_RaidPrepareCtrl>();
		if (vCTRL == null)
			return;
		if (m_vUserRaycastCtrl)
		{
			m_vUserRaycastCtrl.ReleaseDIR();
			m_vUserRaycastCtrl.enable = false;
		}
		vCTRL.ResetScreen(CreateEventDelegate(this, "RaidPrepareEnd"));
	}

	public void RaidPrepareEnd()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = true;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Raid);

		if (vOBJ != null)
			vOBJ.SetActive(false);
		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = true;
	}

	public void KayaPrepareBegin()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.KayaPrepare;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = false;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Kaya);

		// Unlike the others, the Kaya popup is shown only when both the object and its control
		// exist, and Init receives no end callback.
		TM_KayaPrepareCtrl vCTRL = (null == vOBJ) ? null : vOBJ.GetComponent<TM_KayaPrepareCtrl>();

		if (vOBJ == null || null == vCTRL)
			return;

		vOBJ.SetActive(true);

		if (m_vUserRaycastCtrl)
		{
			m_vUserRaycastCtrl.ReleaseDIR();
			m_vUserRaycastCtrl.enable = false;
		}
		vCTRL.Init();
	}

	public void KayaPrepareEnd()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = true;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Kaya);

		if (vOBJ != null)
			vOBJ.SetActive(false);
		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = true;
	}

	public void SubjugatePrepareBegin()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.SubjugatePrepare;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = false;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Subjugate);

		TM_SubjugatePrepareCtrl vCTRL = (null == vOBJ) ? null : vOBJ.GetComponent<TM_SubjugatePrepareCtrl>();

		if (vCTRL == null)
			return;

		vOBJ.SetActive(true);
		vCTRL.ResetSubjugatePrepare(CreateEventDelegate(this, "SubjugatePrepareEnd"));
		if (m_vUserRaycastCtrl)
		{
			m_vUserRaycastCtrl.ReleaseDIR();
			m_vUserRaycastCtrl.enable = false;
		}
	}
	public void SubjugatePrepareEnd()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = true;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Subjugate);
		// If the subjugate popup is missing this returns before re-enabling the raycaster.
		if (vOBJ == null)
			return;
		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = true;
		vOBJ.SetActive(false);
	}

	public void BattlefieldPrepareBegin()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.BattlefieldPrepare;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = false;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Battlefield);

		TM_BattlefieldPrepareCtrl vCTRL = (null == vOBJ) ? null : vOBJ.GetComponent<TM_BattlefieldPrepareCtrl>();

		if (vCTRL == null)
			return;

		if (m_vUserRaycastCtrl)
		{
			m_vUserRaycastCtrl.ReleaseDIR();
			m_vUserRaycastCtrl.enable = false;
		}

		vOBJ.SetActive(true);
		vCTRL.ResetBattlefieldPrepare(CreateEventDelegate(this, "BattlefieldPrepareEnd"));
	}

	public void BattlefieldPrepareEnd()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = true;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Battlefield);

		if (vOBJ == null)
			return;

		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = true;

		vOBJ.SetActive(false);
	}

	public void ArenaPrepareBegin()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.ArenaPrepare;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = false;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Arena);

		if (vOBJ == null)
			return;

		// The arena data request gets the main character and the End callback; the 1v1 info call
		// is sent even when the popup has no arena control.
		TM_ArenaPrepareCtrl vArenaCTRL = vOBJ.GetComponent<TM_ArenaPrepareCtrl>();

		if (vArenaCTRL != null)
			vArenaCTRL.InitRequestArenaDATA(m_vMainChar, CreateEventDelegate(this, "ArenaPrepareEnd"));

		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_INFO(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_lSerialNO, m_vMainChar.a_vCharacterDB.a_lSerialNO));
		if (m_vUserRaycastCtrl)
		{
			m_vUserRaycastCtrl.ReleaseDIR();
			m_vUserRaycastCtrl.enable = false;
		}
	}

	public void ArenaPrepareEnd()
	{
		m_vTopMenu.a_eMenuType = TM_MenuStyle.Lobby;
		m_vTopMenu.ResetMenuStyle();
		m_vTopMenu.a_bPenaltyCheck = true;

		GameObject vOBJ = GetPopupMenu(TM_NpcPrepareMenu.Arena);

		if (vOBJ != null)
			vOBJ.SetActive(false);
		if (m_vUserRaycastCtrl)
			m_vUserRaycastCtrl.enable = true;
	}

	/// <summary>
	/// Clears the match waiting time. Result 0 stores the arena serial number on the main character
	/// and starts payment through the arena popup; any other result asks the server again for the
	/// waiting state.
	/// </summary>
	public void ArenaMatchingResult(M4NetCommon.CS_PVP_ACK vMSG)
	{
		m_fArenaMatchWatingTime = -1f;

		if (vMSG.btResult == 0)
		{
			TM_ArenaPrepareCtrl vCTRL = GetPopupMenu(TM_NpcPrepareMenu.Arena).GetComponent<TM_ArenaPrepareCtrl>();
			a_vMainChar.a_vCharacterDB.a_iArenaSerialNo = vMSG.iArenaSerialNo;
			if(null != vCTRL)
				StartCoroutine(vCTRL.ArenaPayment());
		}
		else if (vMSG.btResult != 0)
		{
			StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_1VS1ARENA_WAITING(m_vMainChar.a_vCharacterDB.a_lSerialNO));
		}
	}

	#endregion PREPARE_FUNCTIONS

	#region RUTINE FUNCTIONS

	/// <summary>
	/// Reopens the preparation popup of a dungeon the player asked to retry. Only the first set
	/// flag, in the order daily, raid, Kaya, is handled and cleared per call.
	/// </summary>
	void RetryDungeonCheck()
	{
		if (TM_GameMGR.a_bRetryDayliDungeonFlag)
		{
			TM_GameMGR.a_bRetryDayliDungeonFlag = false;
			DayDungeonPrepareBegin();
		}
		else if (TM_GameMGR.a_bRetryRaidDungeonFlag)
		{
			TM_GameMGR.a_bRetryRaidDungeonFlag = false;
			RaidPrepareBegin();
		}
		else if (TM_GameMGR.a_bRetryKayaFlag)
		{
			TM_GameMGR.a_bRetryKayaFlag = false;
			KayaPrepareBegin();
		}
	}

	/// <summary>
	/// Hides (true) or restores (false) the whole town HUD. When hiding, the index of the open
	/// popup menu is kept in m_iCurrentHideIndex and every popup is closed; when restoring, only
	/// that popup is reopened and the index goes back to -1. If several popups were open, the last
	/// one in array order is remembered.
	/// </summary>
	public void HideMenu(bool bActive)
	{
		UserinfoLayer(bActive);
		UserInfoTweener(bActive);
		OnSwitchParticle(TM_TownParticleType.hidemenu);

		if (m_vJoyStickCtrl != null)

			m_vJoyStickCtrl.gameObject.SetActive(!bActive);

		if (m_vUserRaycastCtrl != null)
			m_vUserRaycastCtrl.enable = !bActive;

		if (m_vMissionCTRL != null)
			m_vMissionCTRL.gameObject.SetActive(!bActive);

		if (m_vLetterBoxCTRL != null)
			m_vLetterBoxCTRL.gameObject.SetActive(!bActive);

		for (int i = 0; i < m_vContentsGroupSet.Length; i++)
			m_vContentsGroupSet[i].SetActive(!bActive);

		for (int i = 0; i < m_vHideMenu.Length; i++)
			m_vHideMenu[i].SetActive(!bActive);

		if (TM_BuffMGR.a_inst.a_vMGRCTRL != null)
		{
			var vBuffBase = TM_BuffMGR.a_inst.a_vMGRCTRL.GetUsingBuff(TM_BuffType.SubjugateGoldDown);
			if (vBuffBase != null && vBuffBase.a_vGoldDebuffDisplayCTRL != null)
				vBuffBase.a_vGoldDebuffDisplayCTRL.gameObject.SetActive(!bActive);
		}

		for (int i = 0; i < m_vPopupMenus.Length; i++)
		{
			if (m_vPopupMenus[i] == null) continue;

			if (bActive && m_vPopupMenus[i].activeSelf)
				m_iCurrentHideIndex = i;

			if (bActive) m_vPopupMenus[i].SetActive(!bActive);
			if (!bActive && m_iCurrentHideIndex == i)
			{
				m_iCurrentHideIndex = -1;
				m_vPopupMenus[i].SetActive(!bActive);
				break;
			}
		}
	}

	/// <summary>
	/// Activates exactly one of the two town particle effects and deactivates the other.
	/// </summary>
	protected void OnSwitchParticle(TM_TownParticleType eType)
	{
		for(int i=0;i< (int)TM_TownParticleType.count;i++)
		{
			m_vParticleEffect[i].SetActive((i == (int)eType) ? true : false);
		}
	}

	/// <summary>
	/// Consumes a mission shortcut: count means none is pending. The matching preparation popup
	/// opens, several categories share the subjugate popup, and the value is reset to count so it
	/// fires only once.
	/// </summary>
	public void InitDirectArchive()
	{
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eMissionDirect != TM_MissionCategoryType.count)
		{
			switch (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eMissionDirect)
			{
				case TM_MissionCategoryType.daydungeon:
					DayDungeonPrepareBegin();
					break;

				case TM_MissionCategoryType.kaya:
					KayaPrepareBegin();
					break;

				case TM_MissionCategoryType.raid:
					RaidPrepareBegin();
					break;

				case TM_MissionCategoryType.grow_char:
					SubjugatePrepareBegin();
					break;

				case TM_MissionCategoryType.earn_gold:
					SubjugatePrepareBegin();
					break;

				case TM_MissionCategoryType.earn_halcon:
					DayDungeonPrepareBegin();
					break;

				case TM_MissionCategoryType.earn_gear:
					SubjugatePrepareBegin();
					break;

				case TM_MissionCategoryType.arena:
					ArenaPrepareBegin();
					break;

				case TM_MissionCategoryType.warzone:
					BattlefieldPrepareBegin();
					break;

				case TM_MissionCategoryType.suppresion:
					SubjugatePrepareBegin();
					break;
			}

			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eMissionDirect = TM_MissionCategoryType.count;
		}
	}

	/// <summary>
	/// Walks the main character to the NPC for a mission category; m_vSceneUNITs is indexed by
	/// TM_ContentsMoveNPCType. The pending mission shortcut is cleared whether or not a case
	/// matched.
	/// </summary>
	public void InitMissionMoveNPC(TM_MissionCategoryType eType)
	{
		switch (eType)
		{
			case TM_MissionCategoryType.daydungeon:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.dayli]);
				break;

			case TM_MissionCategoryType.kaya:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.kaya]);
				break;

			case TM_MissionCategoryType.raid:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.raid]);
				break;

			case TM_MissionCategoryType.grow_char:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.valor]);
				break;

			case TM_MissionCategoryType.earn_gold:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.valor]);
				break;

			case TM_MissionCategoryType.earn_halcon:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.dayli]);
				break;

			case TM_MissionCategoryType.earn_gear:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.valor]);
				break;

			case TM_MissionCategoryType.arena:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.arena]);
				break;

			case TM_MissionCategoryType.warzone:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.battlefield]);
				break;

			case TM_MissionCategoryType.suppresion:
				MoveMAIN((TM_AnimatableUnit)m_vSceneUNITs[(int)TM_ContentsMoveNPCType.valor]);
				break;
		}

		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eMissionDirect = TM_MissionCategoryType.count;
	}

	/// <summary>
	/// Fills the chat preview with up to the three newest log entries, oldest first; with five
	/// entries, i runs 3, 2, 1 and reads indices 2, 3 and 4.
	/// </summary>
	public void InitChatPreView()
	{
		var vChatPreViewCtrl = m_vChatPreview.GetComponent<TM_ChatPreViewCtrl>();

		if (vChatPreViewCtrl != null && TM_ChattingMGR.a_inst.a_vChatLog.Count > 0)
		{
			int tryCount = (TM_ChattingMGR.a_inst.a_vChatLog.Count > 3) ? 3 : TM_ChattingMGR.a_inst.a_vChatLog.Count;
			for (int i = tryCount; i > 0; i--)
				vChatPreViewCtrl.Receive_CHAT(TM_ChattingMGR.a_inst.a_vChatLog[TM_ChattingMGR.a_inst.a_vChatLog.Count - i]);
		}
	}

	public void UpdatePlunderShortCut()
	{
		TM_ChatPreViewCtrl vChatPreView = m_vChatPreview.GetComponent<TM_ChatPreViewCtrl>();
		if (vChatPreView)
			vChatPreView.UpdatePlunderShortCut();
	}

	/// <summary>
	/// Requests a group change on the game-room host; nothing is sent when that host does not
	/// exist.
	/// </summary>
	public void AcceptInvite(int nGroupID, int nMapID, long lTargetID)
	{
		var vHost = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if (vHost != null)
			vHost.SendCS_CHANGEGROUP_REQ(nGroupID, nMapID, lTargetID);
	}

	/// <summary>
	/// Shows a count badge for each unfinished daily mission that has a stage type, using the stage
	/// type byte as the index into the outline arrays; byte.MaxValue marks missions without a
	/// stage. The badge value is goal minus progress, so a goal of 5 with 2 done shows 3.
	/// </summary>
	protected void DailyMissionCheck()
	{
		var vMission = TM_MissionMGR.a_inst.GetMissionBase(TM_MissionType.daily);

		if (vMission == null)
		{
			// TM_EventButtonType.button_1 has the same value 0 as compass_icon, so this hides the
			// compass when there is no daily mission list.
			m_vContentsMove[(int)TM_EventButtonType.button_1].SetActive(false);
			return;
		}

		List<int> IndexList = new List<int>();
		List<int> RemainList = new List<int>();
		for (int i = 0; i < vMission.Count; i++)
		{
			if (false == vMission[i].a_bComplete && vMission[i].a_vMissionData.a_btStageType != byte.MaxValue)
			{
				IndexList.Add(vMission[i].a_vMissionData.a_btStageType);
				RemainList.Add(vMission[i].a_vProgressCondition.a_vConditionData.a_iGoalCount - vMission[i].a_vProgressCondition.a_iProgressValue);
			}

		}
		for (int i = 0; i < IndexList.Count; i++)
		{
			m_vOutlineIcon[IndexList[i]].SetActive(true);
			m_vOutlineIconCount[IndexList[i]].SetActive(true);
			m_vOutlineIconCountLabel[IndexList[i]].gameObject.SetActive(true);
			ResetFormatKEY(m_vOutlineIconCountLabel[IndexList[i]], "text_key_ui_format_val", new object[] { RemainList[i] });
		}
		// Counts every active outline icon, including any activated by an earlier call, for the
		// main badge; the compass is shown only when that count is 0.
		bool bActive = false;
		int iActiveCount = 0;
		for (int i = 0; i < m_vOutlineIcon.Length; i++)
		{
			if (m_vOutlineIcon[i].activeSelf)
			{
				bActive = true;
				iActiveCount++;
			}
		}

		ResetFormatKEY(m_vMainOutlineIconCountLabel, "text_key_ui_format_val", new object[] { iActiveCount });
		m_vMainOutlineIconCountLabel.gameObject.SetActive(bActive);
		m_vMainOutlineIconCount.SetActive(bActive);

		m_vMainOutlineIcon.SetActive(bActive);

		m_vContentsMove[(int)TM_EventButtonType.button_1].SetActive((iActiveCount == 0) ? true : false);

		if (m_vContentsMove[(int)TM_EventButtonType.button_1].activeSelf)
			CheckContentsMove();
	}

	/// <summary>
	/// Enables the alpha tween on slot 1 when there is something to spend: more than 3 adventure
	/// points, or at least one daily, arena, raid, Kaya or territory key.
	/// </summary>
	void CheckContentsMove()
	{
		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.adv_point) > 3 ||
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.daily_key) > 0 ||
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.arena_key) > 0 ||
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.raid_key) > 0 ||
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.kaya_key) > 0 ||
			TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) > 0)
		{
			TweenAlpha vTA = m_vContentsMove[(int)TM_EventButtonType.button_2].GetComponent<TweenAlpha>();

			if (vTA != null)
				vTA.enabled = true;
		}
	}

	/// <summary>
	/// Uses the device clock: from 07:00 up to 18:59 the morning effect is on with bloom threshold
	/// 0.6; from 19:00 up to 06:59 the night effect is on with threshold 0.3.
	/// </summary>
	protected void ResetDayEffect()
	{
		if (System.DateTime.Now.Hour >= 7 && System.DateTime.Now.Hour < 19)
		{
			if (m_vTownWeather[(int)TM_WeatherType.morning])
				m_vTownWeather[(int)TM_WeatherType.morning].SetActive(true);

			if (m_v3DCameraHandle)
			{
				UnityStandardAssets.ImageEffects.BloomOptimizedEX vEffect = m_v3DCameraHandle.GetComponentInChildren<UnityStandardAssets.ImageEffects.BloomOptimizedEX>();
				if (vEffect != null)
					vEffect.threshold = 0.6f;
			}

			if (m_vTownWeather[(int)TM_WeatherType.night])
				m_vTownWeather[(int)TM_WeatherType.night].SetActive(false);
		}
		else
		{
			if (m_vTownWeather[(int)TM_WeatherType.morning])
				m_vTownWeather[(int)TM_WeatherType.morning].SetActive(false);

			if (m_v3DCameraHandle)
			{
				UnityStandardAssets.ImageEffects.BloomOptimizedEX vEffect = m_v3DCameraHandle.GetComponentInChildren<UnityStandardAssets.ImageEffects.BloomOptimizedEX>();
				if (vEffect != null)
					vEffect.threshold = 0.3f;
			}

			if (m_vTownWeather[(int)TM_WeatherType.night])
				m_vTownWeather[(int)TM_WeatherType.night].SetActive(true);
		}
	}

	/// <summary>
	/// Called every frame from Update; does nothing without a hot-time control.
	/// </summary>
	protected void ResetEvent()
	{
		if (m_vHottimeCtrl)
			m_vHottimeCtrl.ResetEvent();
	}

	/// <summary>
	/// Shows the kick-success message once; the flag is cleared before the message so it cannot
	/// repeat.
	/// </summary>
	protected void SuccessKickMessage()
	{
		if (!TM_ResMGR.a_inst.a_bKickState)
			return;

		TM_ResMGR.a_inst.a_bKickState = false;

		MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_success_kick_msg"), new string[] { "text_key_ui_ok" }, null);
	}

	/// <summary>
	/// Starts the stage-start call for the invited map; on completion OnCompleteScene receives the
	/// map ID.
	/// </summary>
	public void StartInvitedScene(int iMapID)
	{
		StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_STAGE_START(iMapID, false, false, false, 0, 0, 0, 0, false, CreateEventDelegate(this, "OnCompleteScene", iMapID)));
	}

	/// <summary>
	/// A positive ID loads that stage through the stage control on the invite object, 0 loads the
	/// castle town scene by name, and a negative ID does nothing.
	/// </summary>
	public void OnCompleteScene(int iStageID)
	{
		if (null == m_vAcceptInvite)
			return;

		if (iStageID > 0)
		{
			TM_StageCtrl vStageCtrl = m_vAcceptInvite.GetComponent<TM_StageCtrl>();
			if (null == vStageCtrl)
				return;

			vStageCtrl.a_iStageID = iStageID;
			vStageCtrl.LoadScene();
		}
		else if (iStageID == 0)
		{
			TM_SceneLoader vLDCTRL = m_vAcceptInvite.GetComponent<TM_SceneLoader>();
			if (null == vLDCTRL)
				return;
			
			vLDCTRL.a_strTargetScene = "ui_castle_town01";
			vLDCTRL.LoadScene();
		}
	}

	/// <summary>
	/// Drops the invite message at the head of the list and shows the next one, if any; the list
	/// must not be empty when called.
	/// </summary>
	public void ShowNextInviteMessage() { m_vInviteMessage.Remove(m_vInviteMessage[0]); if (m_vInviteMessage.Count > 0) m_vInviteMessage[0].SetActive(true); }

	/// <summary>
	/// If a duel invite is already being shown or the realtime-duel flag is set, the new invite is
	/// answered at once with result 1 and nothing is displayed. Otherwise the inviter must be a
	/// character in the scene for the message to appear.
	/// </summary>
	public void ShowRTDuelInviteMsg(M4NetCommon.CS_RTDUEL_INVITE_ACK vMSG)
	{
		if (TM_ResMGR.a_inst.a_bRealtimeDuelInvite || m_vRTDuelInviteMSG.activeSelf)
		{
			AcceptRTDuelInvite(1, vMSG.lInvitorID, 10030100);
			return;
		}

		TM_AnimatableUnit vUnit = FindUNIT<TM_AnimatableUnit>(TM_UnitType.Char, vMSG.lInvitorID);

		if (vUnit == null)
			return;

		string strMessage = string.Format(Localization.Get("text_key_ui_format_realtime_duel_msg"), vUnit.a_strNickName);

		m_lRTDuelTartgetID = vMSG.lInvitorID;
		m_vRTDuelInviteMSG.SetActive(true);
		m_vRTDuelnviteMSGLabel.text = strMessage;

		// Each answer button sends its own array index as the result, so button 0 answers with 0
		// and button 1 with 1, both for the same inviter and stage.
		for (int i = 0; i < m_vRTDuelInviteEvent.Length; i++)
		{
			TM_RTDuelAcceptCtrl vRTDuelAccept = m_vRTDuelInviteEvent[i].GetComponent<TM_RTDuelAcceptCtrl>();

			if (vRTDuelAccept == null)
				continue;

			vRTDuelAccept.a_btResult = (byte)i;
			vRTDuelAccept.a_lTargetID = vMSG.lInvitorID;
			vRTDuelAccept.a_iStageID = 10030100;
		}
	}

	/// <summary>
	/// Sends the duel answer on the game-room host; nothing happens without that host.
	/// </summary>
	public void AcceptRTDuelInvite(byte btResult, long lInvitorID, int iMapID)
	{
		TM_Session vHost = TM_ResMGR.a_inst.a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if (vHost == null)
			return;

		vHost.SendCS_RTDUEL_ANSWER_REQ(btResult, lInvitorID, iMapID);
	}

	/// <summary>
	/// A nonzero answer closes the invite, cancels the top menu's duel message and shows the deny
	/// message; 0 adds the duel to the top menu.
	/// </summary>
	public void CompleteRTDuel_ANSWER_MSG(byte btResult)
	{
		if (btResult != 0)
		{
			if (m_vRTDuelInviteMSG.activeSelf)
				m_vRTDuelInviteMSG.SetActive(false);

			m_vTopMenu.CancelRTDuelMessage();
			MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_realtime_deny"), new string[] { "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[1][], true);
			return;
		}

		m_vTopMenu.InsertRTDuel();
	}

	public void ActiveRTDuelInviteMSG()
	{
		m_vTopMenu.CancelRTDuelMessage();
		MessageBox(TM_MBType.OneButton, Localization.Get("text_key_ui_realtime_deny"), new string[] { "text_key_ui_ok", "text_key_ui_cancel" }, new EventDelegate[1][], true);
	}

	public bool GetStateRTDuelMessage()
	{
		return m_vTopMenu.GetRTDuelMessage();
	}

	/// <summary>
	/// Each of these four methods forwards to one call on the GLink shared instance; Start calls
	/// the first one only when the cafe-open flag was set and no tutorial started.
	/// </summary>
	public void OpenNaverCafe()
	{
		GLink.sharedInstance().executeHome();
	}

	public void OpenNaverCafe_Notice()
	{
		GLink.sharedInstance().executeNotice();
	}

	public void OpenNaverCafe_Event()
	{
		GLink.sharedInstance().executeEvent();
	}

	public void OpenNaverCafe_Menu()
	{
		GLink.sharedInstance().executeMenu();
	}
	#endregion RUTINE FUNCTIONS

	#region CUSTOM FUNCTIONS

	/// <summary>
	/// Returns null when the array is missing, the index is past its end, or that menu had no
	/// prefab.
	/// </summary>
	public GameObject GetPopupMenu(TM_NpcPrepareMenu eNENU)
	{
		return (m_vPopupMenus != null && (int)eNENU < m_vPopupMenus.Length) ? m_vPopupMenus[(int)eNENU] : null;
	}

	public GameObject[] a_vPopupMenus { get { return m_vPopupMenus; } }
	public TM_FriendScreenCtrl a_vFriendScreen { get { return m_vFriendScreen; } }
	public bool a_bLobbyfirstStarted { get { return m_bLobbyStarted; } }

	/// <summary>
	/// Inviter ID from the last shown duel invite.
	/// </summary>
	private long m_lRTDuelTartgetID = 0L;
	public long a_lRTDuelTartgetID
	{
		get { return m_lRTDuelTartgetID; }
		set { m_lRTDuelTartgetID = value; }
	}
	public TM_ChampionSculptureCtrl a_vChampionCTRL { get { return m_vChampionCTRL; } }


	/// <summary>
	/// Invite messages in display order; ShowNextInviteMessage removes from the front.
	/// </summary>
	private List<GameObject> m_vInviteMessage = new List<GameObject>();
	public List<GameObject> a_vInviteMessage { get { return m_vInviteMessage; } }

	/// <summary>
	/// Network use follows the resource manager's offline flag.
	/// </summary>
	public override bool a_bUseNET { get { return !TM_ResMGR.a_inst.a_bOFFLINE; } }

	#endregion
	#region PREPARE MENU
	/// <summary>
	/// Prefab paths in TM_NpcPrepareMenu order; the position of each path must match its enum
	/// value, because Start and GetPopupMenu index by that value. The two null entries produce no
	/// popup.
	/// </summary>
	protected string[] m_strNpcPopupPrefabs = new string[(int)TM_NpcPrepareMenu.Count]
	{
		"Prefabs/UI/NPCMenu/subjugate_prepare_popup"		// 토벌전
		,"Prefabs/UI/NPCMenu/battlefield_prepare_popup"		// 전장
		,"Prefabs/UI/NPCMenu/day_dungeon_prepare_popup"	// 일일미션
		,"Prefabs/UI/NPCMenu/tower_of_kaya_prepare_popup"	// 카야의 탑
		,"Prefabs/UI/NPCMenu/raid_prepare_popup"			// 레이드
		,"Prefabs/UI/NPCMenu/arena_prepare_popup"			// 결투장
		,null
		,null
	};

	/// <summary>
	/// Key count above 0 picks Key (value 0), otherwise Odin (value 1). The confirm button calls
	/// SendMysteryBoxAPI with that type; the cancel button has no action.
	/// </summary>
	public void OnClickItemChest()
	{
		TM_MysteryBoxPriceType eType = (TM_MysteryBoxPriceType)((TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.mysterybox_key) > 0) ? 0 : 1);
		string strDesc = string.Empty;
		switch (eType)
		{
			case TM_MysteryBoxPriceType.Key:
				strDesc = string.Format(Localization.Get("text_key_ui_format_mystery_box_ask_open_key"), 1);
				break;
			case TM_MysteryBoxPriceType.Odin:
				TM_ShopData vData = TM_ShopMGR.a_inst.GetShopData(301002);
				if (vData != null)
					strDesc = string.Format(Localization.Get("text_key_ui_format_mystery_box_ask_open_odin"), vData.a_iPriceValue);
				break;
		}

		MessageBox(TM_MBType.TwoButton, strDesc, new string[] { "text_key_ui_ok", "text_key_ui_cancel" },
			new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "SendMysteryBoxAPI", eType) }, new EventDelegate[1] });
	}

	/// <summary>
	/// Opens the mystery box popup under the popup root and starts it; a popup without a mystery
	/// box control is destroyed.
	/// </summary>
	private void SendMysteryBoxAPI(TM_MysteryBoxPriceType eType)
	{

		GameObject vUI = TM_UIBase.a_vCurrentUI.AddDynamicUI("Prefabs/UI/Common/popup_mystery_box", (m_vPopupUIs == null) ? null : m_vPopupUIs.transform);

		if (vUI == null)
			return;

		m_vMysteryBoxCTRL = vUI.GetComponent<TM_MysteryBoxCtrl>();

		if (m_vMysteryBoxCTRL == null)
		{
			DestroyUI(vUI);
			return;
		}

		m_vMysteryBoxCTRL.BeginBOX();
	}

	#endregion

	#region EVENT BUTTON
	/// <summary>
	/// Uses the same key-or-Odin choice as OnClickItemChest: exactly one price icon is shown, and
	/// the outline is shown only in key mode, where the label shows the number of keys.
	/// </summary>
	public void ResetMysteryBoxLabel()
	{
		int iCount = (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.mysterybox_key);

		TM_MysteryBoxPriceType eType = (TM_MysteryBoxPriceType)((iCount > 0) ? 0 : 1);

		if (m_vMysteryBoxPriceICONs != null)
		{
			for (TM_MysteryBoxPriceType i = TM_MysteryBoxPriceType.Key; i < TM_MysteryBoxPriceType.Count; i++)
			{
				if ((int)i < m_vMysteryBoxPriceICONs.Length && m_vMysteryBoxPriceICONs[(int)i] != null)
					m_vMysteryBoxPriceICONs[(int)i].SetActive((eType == i) ? true : false);
			}
		}

		if (m_vMysteryBoxPrice != null)
		{
			switch (eType)
			{
				case TM_MysteryBoxPriceType.Key:
					if (m_vMysteryBoxOutLine != null)
						m_vMysteryBoxOutLine.SetActive(true);

					ResetFormatKEY(m_vMysteryBoxPrice, "text_key_ui_format_mystery_box_price_free", new object[] { iCount });
					break;
				case TM_MysteryBoxPriceType.Odin:
					TM_ShopData vData = TM_ShopMGR.a_inst.GetShopData(301002);
					if (m_vMysteryBoxOutLine != null)
						m_vMysteryBoxOutLine.SetActive(false);
					if (vData != null)
						ResetFormatKEY(m_vMysteryBoxPrice, "text_key_ui_format_magnification_val_k", new object[] { vData.a_iPriceValue });
					break;
			}
		}
	}
	#endregion

	#region PACKAGE FILE DOWNLOADER
	/// <summary>
	/// After the base refresh, the guild ranking is reloaded only while the ranking screen is
	/// visible.
	/// </summary>
	protected override void ResetGuildInfo()
	{
		base.ResetGuildInfo();

		if (m_vRankingCTRL != null && m_vRankingCTRL.gameObject.activeSelf)
			m_vRankingCTRL.TryResetGuildRanking();
	}
	#endregion PACKAGE FILE DOWNLOADER

	#region EVENT SHOP

	/// <summary>
	/// Finds the earliest enable-buy time among gear shop entries with no price type. If that time
	/// is still ahead of server time and a real time was found, a countdown starts; otherwise the
	/// label shows the free ticket text. Without a gear tab nothing changes.
	/// </summary>
	protected void ResetFreePickTime()
	{
		if (false == TM_ShopMGR.a_inst.a_dicShop.ContainsKey(TM_ShopTabType.gear))
			return;

		List<TM_ShopBase> vList = TM_ShopMGR.a_inst.a_dicShop[TM_ShopTabType.gear];
		System.DateTime vDateTime = System.DateTime.MaxValue;

		for (int i = 0; i < vList.Count; i++)
		{
			if (vList[i].a_vShopData.a_ePriceType == TM_ShopPriceType.none)
			{
				if (vDateTime > vList[i].a_dtEnableBuyTime)
					vDateTime = vList[i].a_dtEnableBuyTime;
			}
		}

		if (TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().CompareTo(vDateTime) < 0 && vDateTime.CompareTo(System.DateTime.MaxValue) < 0)
			StartCoroutine(UpdateFreeItemTime(vDateTime));
		else
			ResetFormatKEY(m_vFreeItemlabel, "text_key_ui_free_item_ticket", new object[] { });
	}

	/// <summary>
	/// Updates the free-item label about once per second until the target time passes, then calls
	/// ResetFreePickTime again to pick the next free entry.
	/// </summary>
	protected IEnumerator UpdateFreeItemTime(System.DateTime vTime)
	{
		float fDelay = 0.0f;

		while (true)
		{
			System.TimeSpan vSpan = vTime - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow();

			if (vSpan.Days <= 0 && vSpan.Hours <= 0 && vSpan.Minutes <= 0 && vSpan.Seconds <= 0)
			{
				ResetFreePickTime();
				yield break;
			}

			string strTime = string.Empty;
			// Only non-zero parts are shown, and seconds only when under an hour remains: 1d 2h 0m
			// 5s shows days and hours, 0d 0h 5m 30s shows minutes and seconds.
			if (vSpan.Days > 0) strTime += string.Format(Localization.Get("text_key_days"), vSpan.Days) + " ";
			if (vSpan.Hours > 0) strTime += string.Format(Localization.Get("text_key_hours"), vSpan.Hours) + " ";
			if (vSpan.Minutes > 0) strTime += string.Format(Localization.Get("text_key_minutes"), vSpan.Minutes) + " ";
			if (vSpan.Seconds > 0 && vSpan.Days <= 0 && vSpan.Hours <= 0) strTime += string.Format(Localization.Get("text_key_seconds"), vSpan.Seconds);

			m_vFreeItemlabel.text = string.Format(Localization.Get("text_key_remain_time"), strTime);

			fDelay = 0.0f;
			// Waits at least one second of frame time before the next update.
			while (fDelay < 1.0f)
			{
				fDelay += Time.deltaTime;
				yield return null;
			}
		}
	}
	#endregion

	#region PLUNDER FUNCTIONS

	/// <summary>
	/// Only one plunder countdown runs at a time: any earlier one is stopped first. Territory state
	/// shows the base button at once; Nothing and Plunder start the countdown. The chat preview
	/// shortcut is refreshed in every case.
	/// </summary>
	public void PlunderEndCheck(M4NetCommon.CS_TERRITORY_ACK vMSG)
	{
		if (m_vCoroutine != null)
		{
			StopCoroutine(m_vCoroutine);
			m_vCoroutine = null;
		}

		switch ((TM_GuildWarState)vMSG.btBattle)
		{
			case TM_GuildWarState.Territory:
				ResetPlunderBtn(TM_PlunderBtnType.type_base);
				break;

			case TM_GuildWarState.Nothing:
			case TM_GuildWarState.Plunder:
				m_vCoroutine = StartCoroutine(UpdatePlunderEnd(vMSG.tEnd, (TM_GuildWarState)vMSG.btBattle));
				break;
		}

		UpdatePlunderShortCut();
	}

	/// <summary>
	/// Runs until stopped by PlunderEndCheck or the object's destruction. Every second it compares
	/// the end time with server time field by field: for Plunder as end minus now, for Nothing as
	/// now minus end.
	/// </summary>
	protected IEnumerator UpdatePlunderEnd(System.TimeSpan vTimeSpan, TM_GuildWarState eType)
	{
		float fDelay = 0.0f;
		bool bOutline = false;

		while (true)
		{
			while (fDelay < 1.0f)
			{
				fDelay += Time.deltaTime;
				yield return null;
			}

			fDelay = 0.0f;

			// The TimeSpan constructor normalises negative fields; with end 21:30:00 and now
			// 21:10:15, (0, 20, -15) becomes 19 minutes 45 seconds.
			System.TimeSpan vDiffTime = eType == TM_GuildWarState.Plunder ? new System.TimeSpan(vTimeSpan.Hours - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Hour, vTimeSpan.Minutes - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Minute, vTimeSpan.Seconds - TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Second)
												: new System.TimeSpan(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Hour - vTimeSpan.Hours, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Minute - vTimeSpan.Minutes, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Second - vTimeSpan.Seconds);

			// Within the last hour (hours 0, minutes and seconds not negative) the label shows
			// minutes and seconds for Plunder, or the fixed ended text for Nothing.
			if (vDiffTime.Hours == 0 && vDiffTime.Minutes >= 0 && vDiffTime.Seconds >= 0)
			{
				switch(eType)
				{
					case TM_GuildWarState.Plunder:
						ResetFormatKEY(m_vPlunderEndTimeLabel, "text_key_ui_format_plunder_end_time", new object[] { vDiffTime.Minutes, vDiffTime.Seconds });
						break;

					case TM_GuildWarState.Nothing:
						m_vPlunderEndTimeLabel.text = Localization.Get("text_key_ui_plunder_end");
						break;
				}

				// The outline is set once per countdown, shown only when a territory key is held.
				if (!bOutline)
				{

					m_vPlunderEndOutline.SetActive(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetResources(TM_ResourceType.Territory_key) > 0 ? true : false);
					bOutline = true;
				}
			}

			// The end button is shown while the difference is within that hour, the base button
			// otherwise.
			ResetPlunderBtn((vDiffTime.Hours == 0 && vDiffTime.Minutes >= 0 && vDiffTime.Seconds >= 0) ? TM_PlunderBtnType.type_end : TM_PlunderBtnType.type_base);
		}
	}

	/// <summary>
	/// Re-picks the displayed package banner every 180 seconds of frame time; the first pick comes
	/// from LoadRemoteAssets.
	/// </summary>
	protected IEnumerator ResetBanner()
	{
		float fDelay = 0.0f;
		while (true)
		{
			while (fDelay < 60.0f * 3)
			{
				fDelay += Time.deltaTime;
				yield return null;
			}
			fDelay = 0.0f;
			
			ResetPackageBtn();

		}
	}

	/// <summary>
	/// Walks the enabled package keys and the event buttons in step; a key counts only when it
	/// equals the banner index stored on the button at the same position, and buttons without a
	/// banner control are skipped without using up a key.
	/// </summary>
	protected void ResetPackageBtn()
	{
		List<int> vBannerIndexArray = new List<int>();
		int nCount = 0;
		foreach (var vData in m_vEnablePackage.Keys)
		{
			if (nCount >= m_vEventBtnTexture.Length)
				break;

			TM_ShopBannerCtrl vBTN = m_vEventBtnTexture[nCount].GetComponent<TM_ShopBannerCtrl>();
			if (vBTN == null)
				continue;

			nCount++;
			if (vBTN.a_iBannerIndex == vData)
			{
				vBannerIndexArray.Add(vData);
			}
		}

		// With no matching banner nothing changes, so the buttons hidden in Awake stay hidden.
		if (vBannerIndexArray.Count == 0)
			return;

		// One matching banner is picked at random; only buttons whose banner index equals it are
		// shown, with their first child, and every other button is hidden.
		System.Random vRandom = new System.Random();
		int iChoice = vRandom.Next(vBannerIndexArray.Count);
		for (int i = 0; i < m_vEventBtnTexture.Length; i++)
		{
			TM_ShopBannerCtrl vBTN = m_vEventBtnTexture[i].GetComponent<TM_ShopBannerCtrl>();
			if (vBTN == null)
				continue;
			vBTN.transform.parent.gameObject.SetActive(((int)vBTN.a_iBannerIndex == vBannerIndexArray[iChoice]) ? true : false);
			m_vEventBtnTexture[i].transform.GetChild(0).gameObject.SetActive(((int)vBTN.a_iBannerIndex == vBannerIndexArray[iChoice]) ? true : false);
		}
	}

	/// <summary>
	/// Shows exactly one plunder button, the one for the given type.
	/// </summary>
	protected void ResetPlunderBtn(TM_PlunderBtnType eType)
	{
		for(int i = 0; i < (int)TM_PlunderBtnType.count; ++i)
			m_vPlunderBtn[i].SetActive(i == (int)eType ? true : false);
	}

	/// <summary>
	/// During Plunder or Territory the main character walks to the given unit and the guild screen
	/// is set to open on the battle frame; with no war, territory info is requested and shown by
	/// OnTerritoryInfoResponse.
	/// </summary>
	public void OnClickPlunderEnd(TM_AnimatableUnit vUnit)
	{
		if (vUnit == null)
			return;

		switch (TM_AccountCtrl.a_eWarState)
		{
			case TM_GuildWarState.Plunder:
			case TM_GuildWarState.Territory:
				MoveMAIN(vUnit);
				this.OnGotoGuildTerritory();
				break;

			case TM_GuildWarState.Nothing:
				StartCoroutine(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_GUILD_LOAD_TERRITORYINFO(CreateEventDelegate(this, "OnTerritoryInfoResponse"), 0));
				break;
		}
	}

	/// <summary>
	/// A null response shows nothing. The outline is hidden when there is no war, then the result
	/// popup is created, kept for the back button and filled with the map data.
	/// </summary>
	protected void OnTerritoryInfoResponse(TM_GuildTerritoryMapData[] vDATAs)
	{
		if (vDATAs == null)
			return;

		if (TM_GuildWarState.Nothing == TM_AccountCtrl.a_eWarState)
			m_vPlunderEndOutline.SetActive(false);

		GameObject vUI = AddDynamicUI("Prefabs/UI/Common/popup_plunder_result", this.m_vPopupUIs.transform);

		if (vUI == null)
			return;

		TM_PlunderResultCtrl vPlunderResultCtrl = vUI.GetComponent<TM_PlunderResultCtrl>();

		if (vPlunderResultCtrl == null)
		{
			DestroyUI(vUI);
			return;
		}

		m_vPlunderResultCtrl = vPlunderResultCtrl;
		vPlunderResultCtrl.Init(vDATAs);
	}

	/// <summary>
	/// Forwards the plunder outline state to the chat preview when it has a preview control.
	/// </summary>
	public void OnPlunderOutlune(bool bActive)
	{
		TM_ChatPreViewCtrl vChatPreView = m_vChatPreview.GetComponent<TM_ChatPreViewCtrl>();

		if (vChatPreView)
			vChatPreView.OnPlunderOutline(bActive);
	}
	#endregion
	#region BACK BUTTON
	/// <summary>
	/// Uses the first touch's screen position; only while the 3D camera is active and the top menu
	/// is in Lobby style, a raycast hit on a character other than the main one opens that player's
	/// info.
	/// </summary>
	public void OnRelease()
	{
		Vector3 vPos = Input.mousePosition;

		Vector2 vTouchPos = Input.GetTouch(0).position;

		vPos = new Vector3(vTouchPos.x, vTouchPos.y, 0);

		if (m_vCamera3D.gameObject.activeSelf &&
			m_vTopMenu.a_eMenuType == TM_MenuStyle.Lobby)
		{
			Ray vRay = m_vCamera3D.GetComponentInChildren<Camera>().ScreenPointToRay(vPos);
			RaycastHit vRH;

			if (Physics.Raycast(vRay, out vRH))
			{
				TM_CharacterCtrl vCharCtrl = vRH.collider.gameObject.GetComponentInParent<TM_CharacterCtrl>();
				if (vCharCtrl != null && vCharCtrl != m_vMainChar)
					CallUserinfoFunc(vCharCtrl);
			}
		}
	}

	/// <summary>
	/// Handles one Back press by closing the topmost element found, in this order: mystery box,
	/// tutorial, item shift, shop result, not-ready message, quit message, item info, content move,
	/// guild info, plunder result, plunder manager. Only one step runs per press.
	/// </summary>
	protected override void OnTouchBackButton()
	{
		if (!Input.GetButtonDown("Back"))
			return;

		// The mystery box closes only when its control allows it; otherwise the press does
		// nothing.
		if (m_vMysteryBoxCTRL != null)
		{
			if (m_vMysteryBoxCTRL.CanClose())
				m_vMysteryBoxCTRL.CloseBOX();
		}
		else if (TM_TutorialMGR.a_inst.a_vTutorialCTRL != null)
		{
			TM_TutorialMGR.a_inst.DenyBackButton();
		}
		else if (TM_ShiftItemMGR.a_inst.a_vCtrl != null)
		{
			TM_ShiftItemMGR.a_inst.a_vCtrl.DoNextStep();
		}
		else if (m_vShopResultCtrl != null)
		{
			m_vShopResultCtrl.CheckShowPopup();
		}
		else if (m_vIsYetReadyMSG != null)
		{
			DestroyUI(m_vIsYetReadyMSG);
			this.CloseIsYetReady();
		}
		else if (m_vQuitMsgUI != null)
		{
			DestroyUI(m_vQuitMsgUI);
			this.CloseQuitMsgUI();
		}
		else if (m_vUserItemInfo != null)
		{
			DestroyUI(m_vUserItemInfo.gameObject);
		}
		else if (m_vContentsMoveObj != null)
		{
			DestroyUI(m_vContentsMoveObj);
			m_vContentsMoveObj = null;
		}
		else if (m_vGuildInfoCtrl != null)
		{
			DestroyUI(m_vGuildInfoCtrl.gameObject);
			m_vGuildInfoCtrl = null;
		}
		else if (m_vPlunderResultCtrl != null)
		{
			DestroyUI(m_vPlunderResultCtrl.gameObject);
			m_vPlunderResultCtrl = null;
		}
		else if (a_vPlunderMgrCtrl != null)
		{
			DestroyUI(a_vPlunderMgrCtrl.gameObject);
			m_vPlunderMgrCtrl = null;
		}
		else
		{
			// Among popup children, the first continuity result (whose data is reset first) or
			// message box found in child order is destroyed.
			if (m_vPopupUIs.transform.childCount > 0)
			{
				for (int i = 0; i < m_vPopupUIs.transform.childCount; i++)
				{
					TM_ContinuityExploreResultCtrl vCTRL = m_vPopupUIs.transform.GetChild(i).GetComponent<TM_ContinuityExploreResultCtrl>();
					if (vCTRL != null)
					{
						vCTRL.ResetResultData();
						DestroyUI(vCTRL.gameObject);
						return;
					}

					TM_MessageBoxCtrl vMBCTRL = m_vPopupUIs.transform.GetChild(i).GetComponent<TM_MessageBoxCtrl>();
					if (vMBCTRL != null)
					{
						DestroyUI(vMBCTRL.gameObject);
						return;
					}
				}
			}

			// Open user info is closed through the top menu so its close delegates run.
			if (m_bUserInfoFlag && m_vTopMenu)
			{
				m_vTopMenu.CloseUserInfo();
				return;
			}

			if (m_vWebViewCtrl != null)
			{
				CloseWebViewUI();
				return;
			}

			// Preparation popups are checked in this fixed order, and each closes through its own
			// control so its End callback restores the lobby.
			if (GetPopupMenu(TM_NpcPrepareMenu.Arena).activeSelf)
			{
				TM_ArenaPrepareCtrl vArenaCTRL = GetPopupMenu(TM_NpcPrepareMenu.Arena).GetComponent<TM_ArenaPrepareCtrl>();
				if (vArenaCTRL)
				{
					vArenaCTRL.OnClose();
					return;
				}
			}

			if (GetPopupMenu(TM_NpcPrepareMenu.Raid).activeSelf)
			{
				TM_RaidPrepareCtrl vRaidCTRL = GetPopupMenu(TM_NpcPrepareMenu.Raid).GetComponent<TM_RaidPrepareCtrl>();
				if (vRaidCTRL)
				{
					vRaidCTRL.DoCloseRaidPrepare();
					return;
				}
			}

			if (GetPopupMenu(TM_NpcPrepareMenu.Dayli).activeSelf)
			{
				TM_DayDungeonCtrl vDayliCTRL = GetPopupMenu(TM_NpcPrepareMenu.Dayli).GetComponent<TM_DayDungeonCtrl>();
				if (vDayliCTRL)
				{
					vDayliCTRL.OnClickExit();
					return;
				}
			}

			if (GetPopupMenu(TM_NpcPrepareMenu.Kaya).activeSelf)
			{
				TM_KayaPrepareCtrl vKayaCTRL = GetPopupMenu(TM_NpcPrepareMenu.Kaya).GetComponent<TM_KayaPrepareCtrl>();
				if (vKayaCTRL)
				{
					vKayaCTRL.OnClickExit();
					return;
				}
			}

			if (GetPopupMenu(TM_NpcPrepareMenu.Battlefield).activeSelf)
			{
				TM_BattlefieldPrepareCtrl vBFCTRL = GetPopupMenu(TM_NpcPrepareMenu.Battlefield).GetComponent<TM_BattlefieldPrepareCtrl>();
				if (vBFCTRL)
				{
					vBFCTRL.CloseBattlefieldPrepare();
					return;
				}
			}

			if (GetPopupMenu(TM_NpcPrepareMenu.Subjugate).activeSelf)
			{
				TM_SubjugatePrepareCtrl vSPCTRL = GetPopupMenu(TM_NpcPrepareMenu.Subjugate).GetComponent<TM_SubjugatePrepareCtrl>();
				if (vSPCTRL)
				{
					vSPCTRL.CloseSuppressionPrepare();
					return;
				}
			}

			// Lobby screens are closed one at a time in the order listed; the first that exists is
			// closed.
			if (m_vFriendScreen != null ||
				 this.m_vMissionCTRL != null ||
				 this.m_vRankingCTRL != null ||
				 this.m_vMaterialBoxCTRL != null ||
				 this.m_vLetterBoxCTRL != null ||
				 this.m_vSettingCTRL != null ||
				 this.m_vArchiveCTRL != null ||
				 this.m_vChattingCTRL != null ||
				 this.m_vRewardInfoCTRL != null ||
				 this.m_vChannelCTRL != null)
			{
				if (m_vFriendScreen)
					FriendScreenEnd();
				else if (m_vMissionCTRL)
					this.OnCloseAttendPopup();
				else if (m_vRankingCTRL)
					this.OnCloseTotalRanking();
				else if (m_vMaterialBoxCTRL)
					this.OnCloseMaterialBox();
				else if (m_vLetterBoxCTRL)
					this.m_vLetterBoxCTRL.CloseLetterbox();
				else if (m_vSettingCTRL)
					this.OnCloseOptionSetting();
				else if (m_vArchiveCTRL)
					this.OnCloseArchive();
				else if (m_vChattingCTRL)
					this.CloseChattingCTRL();
				else if (m_vRewardInfoCTRL)
					this.OnCloseRewardInfoCTRL();
				else if (m_vChannelCTRL)
					this.CloseChannelPopup();
				return;
			}

			// With nothing left to close, the quit dialog opens: the first button only closes the
			// dialog, the second closes it and then quits. Input is enabled so the dialog can be
			// used.
			this.m_vQuitMsgUI = MessageBox(TM_MBType.TwoButton, Localization.Get("text_key_ui_quit_game"), new string[] { "text_key_ui_continue", "text_key_ui_quit" },
				new EventDelegate[][] { new EventDelegate[] { CreateEventDelegate(this, "CloseQuitMsgUI") }, new EventDelegate[] { CreateEventDelegate(this, "CloseQuitMsgUI"), CreateEventDelegate(this, "QuitApplication") } }, true);

			EnableINPUT(true);
		}
	}
	#endregion


	/// <summary>
	/// Sets the static frame the guild screen uses, here the search frame.
	/// </summary>
	public void OnGotoGuild()
	{
		TM_GuildChartDataMgr.m_eShowInnerFrame = TM_GuildInnerFrameKind.Search;
	}
	/// <summary>
	/// Same, selecting the battle frame; OnClickPlunderEnd uses it before going to the territory.
	/// </summary>
	public void OnGotoGuildTerritory()
	{
		TM_GuildChartDataMgr.m_eShowInnerFrame = TM_GuildInnerFrameKind.Battle;
	}
}
