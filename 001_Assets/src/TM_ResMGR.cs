/*
 * Global manager reached through a TM_SingletonOBJ: Awake and Initialize fill settings from
 * PlayerPrefs, and the Save methods write them back. LoadScene records scene history and either
 * opens the target at once or goes through a loading scene, where DoLoadScene reads the stage
 * chart and warms up prefabs before loading the target asynchronously. Load looks objects up in
 * two caches, then in loaded asset bundles by file name, then in Resources; bundles are files
 * under the persistent data path. It also builds stage result verify values and halts the game
 * when a guard flag is set.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;

//------------------------------------------------------------------
//파일명		:	TM_ResMGR.cs
//기능			:	전역 리소스 매니저
//				네트워크 컨트롤, 씬 이동, 에셋 번들/프리팹 로딩, 경로/URL, 버전,
//				로컬 설정(PlayerPrefs), 봇 정보, 결과 검증값, 서비스/치트 점검
//기타			:	번들이 없으면 Resources 에서 읽는다
//------------------------------------------------------------------
[AddComponentMenu("")]
public class TM_ResMGR : TM_SimpleMGR
{
	/// <summary>
	/// Holds the one instance; a_inst goes through it, so all callers share this manager's caches,
	/// bundles and settings.
	/// </summary>
	private static TM_SingletonOBJ<TM_ResMGR> m_vInstance = new TM_SingletonOBJ<TM_ResMGR>();

	public static TM_ResMGR a_inst { get { return m_vInstance.a_inst; } }

	#region VERSION / PATH

	private const int			m_iTrialNO				= 1;				// 서비스 상태 / 앱 버전 확인 때 보내는 체험판(빌드) 번호
	private const int			m_iMainVersion			= 1;
	private const int			m_iSubVersion			= 0;
	/// <summary>
	/// Third part of a_strAppVersion; LoadLocalConfig reads it and SaveLocalConfig replaces it.
	/// </summary>
	protected static int		m_iBundleVersion		= 0;				// 받은 패치(에셋 번들) 버전, 로컬 설정에 저장

	private const string		m_strDataURLSetting		= "TM_DATA_URL";	// 앱과 함께 오는 데이터(기본 차트, 첫 에셋)의 주소
	private const string		m_strDataURLDefault		= "http://127.0.0.1:18080/data";
	private const string		m_strBaseAsset			= "base";			// 기본 UI (대기, 메시지 박스)
	private const string		m_strPatchUIAsset		= "patchui";		// 패치 화면
	private const string		m_strAtlasAsset			= "atlas";
	private const string		m_strDefaultAsset		= "default";
	private const string		m_strSoundAsset			= "sound";
	private const string		m_strFXAsset			= "fx";
	private const string		m_strUIAsset			= "ui";
	private const string		m_strLoadUIAsset		= "loadui";

	public static int			a_iTrialNO				{ get { return m_iTrialNO; } }
	public static int			a_iMainVersion			{ get { return m_iMainVersion; } }
	public static int			a_iSubVersion			{ get { return m_iSubVersion; } }
	public static int			a_iBundleVersion		{ get { return m_iBundleVersion; } }
	/// <summary>
	/// Built on each read: a bundle version of 7 gives "1.0.7" with the main and sub constants.
	/// </summary>
	public static string		a_strAppVersion			{ get { return string.Format("{0}.{1}.{2}", m_iMainVersion, m_iSubVersion, m_iBundleVersion); } }

	// 쓰기 가능한 로컬 데이터 (패치 파일, 차트, 계정 파일, 영수증, 배너)
	public static string		a_strDataPath			{ get { return Application.persistentDataPath; } }
	public static string		a_strDataURL			{ get { return "file://" + a_strDataPath; } }
	// 앱과 함께 오는 데이터 : 설정 TM_DATA_URL
	public static string		a_strStreamingAssetsURL	{ get { return GetDataRootURL(); } }

	public static string		a_strBaseAssetPath		{ get { return GetAssetPath(m_strBaseAsset); } }
	public static string		a_strBaseAssetURL		{ get { return "file://" + a_strBaseAssetPath; } }
	/// <summary>
	/// First-run copies are fetched from the data root under the asset key; the Path/URL pair above
	/// points at the local copy that InitBaseAsset writes.
	/// </summary>
	public static string		a_strFirstBaseAssetURL	{ get { return a_strStreamingAssetsURL + "/" + TM_Constant.m_strAssetKEY + "/" + m_strBaseAsset; } }
	public static string		a_strFirstPatchUIAssetURL	{ get { return a_strStreamingAssetsURL + "/" + TM_Constant.m_strAssetKEY + "/" + m_strPatchUIAsset; } }

	/// <summary>
	/// The banner path ends with '/', so file names from GetRemoteAssetName are appended directly.
	/// </summary>
	public static string		a_strReceiptPath		{ get { return a_strDataPath + "/Receipt.zemi"; } }
	public static string		a_strShopBannerPath		{ get { return a_strDataPath + "/Banner/"; } }
	/// <summary>
	/// Store link built from the running app's identifier.
	/// </summary>
	public static string		a_strStoreURL			{ get { return "market://details?id=" + Application.identifier; } }

	protected static string GetDataRootURL()
	{
		// Reads TM_DATA_URL from the process environment; null or empty falls back to the built-in
		// default.
		string strURL = Environment.GetEnvironmentVariable(m_strDataURLSetting);
		// Trailing slashes are trimmed so callers can add "/" plus the asset key without doubling
		// the slash.
		return (string.IsNullOrEmpty(strURL) ? m_strDataURLDefault : strURL).TrimEnd('/');
	}

	protected static string GetAssetPath(string strBundle)
	{
		// Bundle files live at persistent path / asset key / bundle name with no extension;
		// LoadLocalAssetBundle and InitializeAssetBundle test these paths.
		return a_strDataPath + "/" + TM_Constant.m_strAssetKEY + "/" + strBundle;
	}

	public static string GetRemoteAssetName(string strFileName)
	{
		// Keeps only the last path segment: "img/top.png" gives "top.png"; null or empty gives
		// empty, which makes the caller's path the banner folder itself.
		return string.IsNullOrEmpty(strFileName) ? string.Empty : Path.GetFileName(strFileName);
	}

	#endregion

	#region COLOR

	/// <summary>
	/// Indexed by the TM_ItemGradeType value; eight entries, all fully opaque.
	/// </summary>
	protected static Color[] m_vRatingColor = new Color[]
	{
		new Color(75f / 255f, 127f / 255f, 137f / 255f),
		new Color(101f / 255f, 255f / 255f, 140f / 255f),
		new Color(0f, 62f / 255f, 210f / 255f),
		new Color(54f / 255f, 255f / 255f, 238f / 255f),
		new Color(194f / 255f, 53f / 255f, 255f / 255f),
		new Color(255f / 255f, 235f / 255f, 0f),
		new Color(255f / 255f, 121f / 255f, 0f),
		new Color(255f / 255f, 0f, 0f)
	};

	/// <summary>
	/// Indexed by the TM_ElementType value; five entries, two of them with alpha 150/255.
	/// </summary>
	protected static Color[] m_vElementColor = new Color[]
	{
		new Color(180f / 255f, 0f, 0f, 150f / 255f),
		new Color(157f / 255f, 215f / 255f, 1f, 1f),
		new Color(47f / 255f, 40f / 255f, 1f, 1f),
		new Color(101f / 255f, 255f / 255f, 140f / 255f, 150f / 255f),
		new Color(76f / 255f, 18f / 255f, 1f, 1f)
	};

	public static Color GetRatingColor(TM_ItemGradeType eType)
	{
		// Negative values and values past the table give white instead of throwing;
		// GetElementColor works the same way.
		return (int)eType >= 0 && (int)eType < m_vRatingColor.Length ? m_vRatingColor[(int)eType] : Color.white;
	}

	public static Color GetElementColor(TM_ElementType eType)
	{
		return (int)eType >= 0 && (int)eType < m_vElementColor.Length ? m_vElementColor[(int)eType] : Color.white;
	}

	// NGUI 색상 태그용 "RRGGBB"
	public static string GetRatingColorHex(TM_ItemGradeType eType)
	{
		Color vColor = GetRatingColor(eType);
		// Channels are scaled to 0..255 and rounded, and alpha is dropped; a channel of 1.0 prints
		// as FF, and an unknown grade prints "FFFFFF".
		return string.Format("{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(vColor.r * 255f), Mathf.RoundToInt(vColor.g * 255f), Mathf.RoundToInt(vColor.b * 255f));
	}

	#endregion

	#region STATE

	/// <summary>
	/// Created lazily by a_vNetworkCtrl or Initialize, whichever runs first.
	/// </summary>
	protected TM_NetworkCtrl	m_vNetworkCtrl		= null;
	/// <summary>
	/// Set once by InitGlobalOBJs; null before that.
	/// </summary>
	protected TM_ItemIconCtrl	m_vItemIconCtrl		= null;
	protected int				m_iWorldServerID	= 0;
	protected int				m_iCurrentStageID	= 0;
	protected bool				m_bOFFLINE			= false;
	protected bool				m_bKickState		= false;
	/// <summary>
	/// Both history fields start at the town scene and change only in ResetSceneHistory.
	/// </summary>
	protected string			m_strLastScene		= TM_Constant.m_strSceneTown;
	protected string			m_strPrevScene		= TM_Constant.m_strSceneTown;
	/// <summary>
	/// Replaced by a new array on every change, so an array already handed out by a_vBOTs never
	/// changes afterwards.
	/// </summary>
	protected TM_BOT[]			m_vBOTs				= new TM_BOT[0];
	/// <summary>
	/// Bit set of guard reasons: bit 1 from the service check, bit 2 from the stat check; it is
	/// only ever ORed, so once set it stays set for the run.
	/// </summary>
	protected int				m_iGuard			= 0;
	/// <summary>
	/// Initialize sets it to false on low-memory devices and to true otherwise.
	/// </summary>
	public bool					m_bCafeOpenCheck	= false;				// 이번 실행에서 처음 마을에 들어갈 때 카페를 연다

	private const int			m_iGuardService		= 1;
	private const int			m_iGuardCheat		= 2;

	// 네트워크 컨트롤 : 씬이 바뀌어도 남는 오브젝트에 붙인다
	public TM_NetworkCtrl a_vNetworkCtrl
	{
		get
		{
			// Creates the control on first read, so the getter hands back the new component rather
			// than null.
			if (m_vNetworkCtrl == null)
				InitNetworkCtrl();
			return m_vNetworkCtrl;
		}
	}

	public TM_ItemIconCtrl	a_vItemIconCtrl		{ get { return m_vItemIconCtrl; } }
	public int				a_iWorldServerID	{ get { return m_iWorldServerID; } set { m_iWorldServerID = value; } }
	public int				a_iCurrentStageID	{ get { return m_iCurrentStageID; } set { m_iCurrentStageID = value; } }
	public bool				a_bOFFLINE			{ get { return m_bOFFLINE; } }
	public bool				a_bKickState		{ get { return m_bKickState; } set { m_bKickState = value; } }
	public string			a_strLastScene		{ get { return m_strLastScene; } }
	public string			a_strPrevScene		{ get { return m_strPrevScene; } }
	public TM_BOT[]			a_vBOTs				{ get { return m_vBOTs; } }

	#endregion

	#region LIFE CYCLE

	protected override void Awake()
	{
		// base.Awake runs first; settings are then available from Awake on, and Initialize reads
		// them again later.
		base.Awake();
		LoadLocalConfig();
	}

	// 시작 씬 (TM_StartUI) 에서 부른다
	public void Initialize()
	{
		// Reading again picks up values saved since Awake.
		LoadLocalConfig();

		// 로그인한 계정 (구글 계정 연결 뒤 SaveLocalConfig 로 저장된다)
		TM_AccountCtrl vAccount = TM_GlobalChartMGR.a_inst.a_vAccountCtrl;
		// The stored account ID and type replace the control's values; its current values are kept
		// when the keys were never saved.
		vAccount.a_strAccountID	= PlayerPrefs.GetString(m_strAccountIDKEY, vAccount.a_strAccountID);
		vAccount.a_eAccountType	= (TM_AccountType)PlayerPrefs.GetInt(m_strAccountTypeKEY, (int)vAccount.a_eAccountType);

		// Per-run state is reset: no current stage, no kick, and the bot list emptied.
		m_iCurrentStageID	= 0;
		m_bKickState		= false;
		m_bCafeOpenCheck	= !a_bIsLowDevice;
		ClearBOTs();

		// The same lazy creation as the getter, done eagerly here.
		if (m_vNetworkCtrl == null)
			InitNetworkCtrl();

		// Volume is stored in percent: 100 gives 1.0 and 40 gives 0.4; the stored quality index is
		// applied as is.
		AudioListener.volume = m_iGameSoundVolume / 100f;
		QualitySettings.SetQualityLevel(m_iGraphicQuality);
	}

	protected void InitNetworkCtrl()
	{
		// The object is named after the type and marked DontDestroyOnLoad, so the network control
		// survives every scene change.
		GameObject vOBJ = new GameObject(typeof(TM_NetworkCtrl).ToString());
		DontDestroyOnLoad(vOBJ);
		m_vNetworkCtrl = vOBJ.AddComponent<TM_NetworkCtrl>();
	}

	#endregion

	#region BOT

	public void ClearBOTs()
	{
		m_vBOTs = new TM_BOT[0];
	}

	public void AddBOT(TM_GearItem[] vITEMs, TM_CharSkillBase[] vSKILLs, long lExp, TM_ClassType eClassType, string strNickName, Vector3 vPOS, Vector3 vROT,
					   TM_RelationType eRelationType, float fRange, string strGuildName = null, int iGuildSymbolID = -1)
	{
		// Copy, add, copy back: each call costs a full array copy; a null guild name is stored as
		// an empty string, and the symbol defaults to -1.
		List<TM_BOT> vBOTs = new List<TM_BOT>(m_vBOTs);
		vBOTs.Add(new TM_BOT(vITEMs, vSKILLs, lExp, eClassType, strNickName, vPOS, vROT, eRelationType, fRange, strGuildName ?? string.Empty, iGuildSymbolID));
		m_vBOTs = vBOTs.ToArray();
	}

	#endregion

	#region SCENE

	//! 씬 이동 : 로딩 씬이 있거나 차트(스테이지)가 있으면 로딩 씬을 거친다
	//! 로딩 씬에서 스테이지 차트를 읽고(TM_GameMGR) 프리팹을 미리 읽은 뒤 목표 씬을 연다 (진행률 : TM_Progress -> TM_LoadUI)
	public void LoadScene(string strScene, string strLoadingScene = null, string strChartData = null, Vector3 vStartPOS = default(Vector3), Vector3 vStartDIR = default(Vector3))
	{
		// A null or empty scene does nothing, leaving history and caches alone.
		if (string.IsNullOrEmpty(strScene))
			return;

		// History is updated from the active scene before anything is loaded.
		ResetSceneHistory(SceneManager.GetActiveScene().name, strScene);
		// Only the per-scene cache is emptied; objects kept by LoadGlobalOBJ and loaded bundles
		// stay.
		m_dicOBJs.Clear();
		// 로비 씬(스테이지 차트 없음)으로 옮기면 게임 룸을 (재접속 없이) 바로 나간다 : 그 씬이 제 맵으로 다시 로그인한다 (스테이지의 룸은 그룹 이동이 옮긴다)
		TM_Session vRoom = a_vNetworkCtrl.GetHost(M4NetCommon.GROUP_TYPE.GAME_ROOM);
		if (string.IsNullOrEmpty(strChartData) && vRoom != null && vRoom.a_bConnect) { vRoom.SendCS_LEAVE_REQ(); vRoom.ShutDown(true); vRoom.OnClose(); }

		// A chart without a loading scene uses the standard loading scene, because only the
		// loading path reads the chart.
		if (string.IsNullOrEmpty(strLoadingScene) && !string.IsNullOrEmpty(strChartData))
			strLoadingScene = TM_Constant.m_strSceneLoad;

		if (string.IsNullOrEmpty(strLoadingScene))
		{
			// Direct path: a synchronous load with no progress set up and no coroutine.
			SceneManager.LoadScene(strScene);
			return;
		}

		// Progress is reset here, before the loading scene shows it.
		TM_Progress.a_inst.Init(0f, 1f, 0f, TM_Constant.m_fWWW_RANGE);
		SceneManager.LoadScene(strLoadingScene);
		// The coroutine runs on this manager, so it continues across the loading and target scene
		// changes only as long as this object exists.
		StartCoroutine(DoLoadScene(strScene, strChartData, vStartPOS, vStartDIR));
	}

	protected IEnumerator DoLoadScene(string strScene, string strChartData, Vector3 vStartPOS, Vector3 vStartDIR)
	{
		// 로딩 씬이 뜨고(다음 프레임) 이전 씬의 오브젝트(이전 스테이지의 TM_GameMGR 포함)가 정리될 때까지(그 프레임 끝)
		yield return null;
		yield return null;

		TM_GameMGR vGameMGR = null;
		if (!string.IsNullOrEmpty(strChartData))
		{
			// Fetched only after the two waits above, once the previous scene's objects are gone.
			vGameMGR = TM_GameMGR.a_inst;
			vGameMGR.a_bDestroyOnLoad = false;		// 목표 씬이 열릴 때 읽은 차트를 지우지 않는다
			// The chart load comes first, then warm-up covers progress from m_fWWW_RANGE to 1;
			// with a range of 0.3 the warm-up reports 0.3 to 1.0.
			yield return StartCoroutine(vGameMGR.Load(strChartData, vStartPOS, vStartDIR));
			yield return StartCoroutine(vGameMGR.WarmingUP(TM_Constant.m_fWWW_RANGE, 1f - TM_Constant.m_fWWW_RANGE));
		}

		// The coroutine resumes only once the target scene has finished loading.
		AsyncOperation vOP = SceneManager.LoadSceneAsync(strScene);
		yield return vOP;

		if (vGameMGR != null)
			vGameMGR.a_bDestroyOnLoad = true;		// 다음 씬 이동 때 정리된다

		// Progress is cleared whether or not a chart was loaded.
		TM_Progress.a_inst.Clear();
	}

	//! a_strPrevScene : 바로 전 씬 (상점의 '이전'), a_strLastScene : 메뉴 씬(인벤토리/상점/길드/스킬/도감)이 아닌 마지막 씬 (메뉴의 '뒤로')
	protected void ResetSceneHistory(string strCurrent, string strScene)
	{
		// Nothing is recorded when the current name is empty, equals the target (a reload) or is a
		// loading scene, so loading scenes never appear in history.
		if (string.IsNullOrEmpty(strCurrent) || strCurrent == strScene || IsLoadingScene(strCurrent))
			return;

		// Going from town to inventory sets prev and last to town; going on from inventory to shop
		// sets prev to inventory, while last stays town because inventory is a menu scene.
		m_strPrevScene = strCurrent;

		if (Array.IndexOf(m_strMenuScenes, strCurrent) < 0)
			m_strLastScene = strCurrent;
	}

	/// <summary>
	/// Menu scenes that never become a_strLastScene; three names come from TM_Constant and two are
	/// literals.
	/// </summary>
	protected static readonly string[] m_strMenuScenes = { TM_Constant.m_strSceneInven, TM_Constant.m_strSceneShop, TM_Constant.m_strSceneGuild, "ui_scene_skill", "ui_scene_item_atlas" };

	protected static bool IsLoadingScene(string strScene)
	{
		// Both loading scene variants count.
		return strScene == TM_Constant.m_strSceneLoad || strScene == TM_Constant.m_strSceneLoad_l;
	}

	#endregion

	#region ASSET

	/// <summary>
	/// Loaded bundles by bundle name; SetAssetBundle keeps at most one per name.
	/// </summary>
	protected Dictionary<string, AssetBundle>			m_dicBundles		= new Dictionary<string, AssetBundle>();
	protected Dictionary<string, UnityEngine.Object>	m_dicOBJs			= new Dictionary<string, UnityEngine.Object>();	// 이번 씬에서 읽은 것
	protected Dictionary<string, UnityEngine.Object>	m_dicGlobalOBJs		= new Dictionary<string, UnityEngine.Object>();	// 계속 쓰는 것
	/// <summary>
	/// Rebuilt by InitializeAssetBundle from the bundle files that exist.
	/// </summary>
	protected List<string>								m_vAssetBundles		= new List<string>();								// 로컬에 받아 둔 번들

	//! 로컬에 받아 둔 번들 목록을 만든다 (패치 뒤에 다시 부른다)
	public IEnumerator InitializeAssetBundle()
	{
		// Seven bundle names are checked; the patch UI bundle is not among them.
		string[] vNAMEs = { m_strBaseAsset, m_strAtlasAsset, m_strDefaultAsset, m_strSoundAsset, m_strFXAsset, m_strUIAsset, m_strLoadUIAsset };

		// Cleared first so a call after patching lists only the files present now.
		m_vAssetBundles.Clear();
		for (int i = 0; i < vNAMEs.Length; ++i)
		{
			if (File.Exists(GetAssetPath(vNAMEs[i])))
				m_vAssetBundles.Add(vNAMEs[i]);
		}
		// Finishes in its first step without waiting a frame.
		yield break;
	}

	//! 기본 에셋 : 처음이면 앱 데이터에서 받아 로컬에 저장하고, 다음부터는 로컬 파일을 쓴다
	public IEnumerator InitBaseAsset(TM_WWW vWWW)
	{
		if (vWWW == null)
			yield break;

		// Waits for the download; on error nothing is written and no bundle is registered.
		yield return vWWW.WaitForWWW();
		if (vWWW.a_bERROR)
			yield break;

		// The download is written only when no local file exists, so later runs keep the local
		// copy, including one that a patch replaced.
		if (!File.Exists(a_strBaseAssetPath) && vWWW.a_vBytes != null)
		{
			// The asset folder is created first because WriteAllBytes does not create directories.
			Directory.CreateDirectory(Path.GetDirectoryName(a_strBaseAssetPath));
			File.WriteAllBytes(a_strBaseAssetPath, vWWW.a_vBytes);
		}

		// Registered whether or not the file was written; a null bundle here removes the entry
		// after unloading the old one.
		SetAssetBundle(m_strBaseAsset, vWWW.a_vAssetBundle);
	}

	public IEnumerator InitPatchUIAsset(TM_WWW vWWW)
	{
		if (vWWW == null)
			yield break;

		yield return vWWW.WaitForWWW();
		// Unlike the base asset, the patch UI bundle is only registered in memory, never written
		// to disk.
		if (!vWWW.a_bERROR)
			SetAssetBundle(m_strPatchUIAsset, vWWW.a_vAssetBundle);
	}

	//! 패치로 바뀌었을 수 있는 기본 에셋을 다시 읽는다
	public IEnumerator ReloadBaseAsset()		{ return LoadLocalAssetBundle(m_strBaseAsset); }
	/// <summary>
	/// These all read local files only; a missing file leaves the current bundle of that name in
	/// place.
	/// </summary>
	public IEnumerator InitAtlasAsset()			{ return LoadLocalAssetBundle(m_strAtlasAsset); }
	public IEnumerator InitDefaultAsset()		{ return LoadLocalAssetBundle(m_strDefaultAsset); }
	public IEnumerator InitSoundAsset()			{ return LoadLocalAssetBundle(m_strSoundAsset); }
	public IEnumerator InitFXAsset()			{ return LoadLocalAssetBundle(m_strFXAsset); }
	public IEnumerator InitUIAsset()			{ return LoadLocalAssetBundle(m_strUIAsset); }
	public IEnumerator InitLoadUIAsset()		{ return LoadLocalAssetBundle(m_strLoadUIAsset); }

	protected IEnumerator LoadLocalAssetBundle(string strBundle)
	{
		string strPath = GetAssetPath(strBundle);
		if (File.Exists(strPath))
		{
			// The old bundle of this name is unloaded and removed before the same file is opened
			// again.
			SetAssetBundle(strBundle, null);
			SetAssetBundle(strBundle, AssetBundle.LoadFromFile(strPath));
		}
		// Yields one frame after loading.
		yield return null;
	}

	protected void SetAssetBundle(string strBundle, AssetBundle vBundle)
	{
		AssetBundle vOLD = null;
		// Unload(false) frees the old bundle but keeps objects already loaded from it; passing the
		// same bundle again leaves it alone.
		if (m_dicBundles.TryGetValue(strBundle, out vOLD) && vOLD != null && vOLD != vBundle)
			vOLD.Unload(false);

		// A null bundle removes the name.
		if (vBundle == null)
			m_dicBundles.Remove(strBundle);
		else
			m_dicBundles[strBundle] = vBundle;
	}

	public void ClearGlobalAssetBundles()
	{
		// Every bundle is unloaded the same way, then both object caches are emptied too, so the
		// next Load searches only bundles registered later, or Resources.
		foreach (AssetBundle vBundle in m_dicBundles.Values)
		{
			if (vBundle != null)
				vBundle.Unload(false);
		}
		m_dicBundles.Clear();
		m_dicOBJs.Clear();
		m_dicGlobalOBJs.Clear();
	}

	//! 에셋 경로에 해당하는 로컬 번들 파일 (에셋 하나짜리 번들 : 경로 소문자), 없으면 빈 문자열
	public string GetBundlePath(string strPath)
	{
		if (string.IsNullOrEmpty(strPath))
			return string.Empty;

		// The path is lowercased and placed under the asset folder: "UI/Panel" checks persistent
		// path / asset key / ui/panel.
		string strFullPath = GetAssetPath(strPath.ToLower());
		return File.Exists(strFullPath) ? strFullPath : string.Empty;
	}

	//! 읽어 둔 것 -> 읽은 번들 -> Resources 순서
	public T Load<T>(string strPath) where T : UnityEngine.Object
	{
		if (string.IsNullOrEmpty(strPath))
			return null;

		UnityEngine.Object vOBJ = null;
		// The global cache is checked before the per-scene one; a cached object of another type is
		// not returned, and the search goes on to the bundles.
		if ((m_dicGlobalOBJs.TryGetValue(strPath, out vOBJ) || m_dicOBJs.TryGetValue(strPath, out vOBJ)) && vOBJ is T)
			return vOBJ as T;

		T vDATA = null;
		// Bundles are searched by file name only ("Prefab/UI/Item" becomes "Item"), and dictionary
		// order decides which bundle wins if two hold that name.
		string strName = Path.GetFileName(strPath);
		foreach (AssetBundle vBundle in m_dicBundles.Values)
		{
			vDATA = vBundle == null ? null : vBundle.LoadAsset<T>(strName);
			if (vDATA != null)
				break;
		}

		// Resources gets the full path.
		if (vDATA == null)
			vDATA = Resources.Load<T>(strPath);

		// Whatever source it came from, a found object goes into the per-scene cache, which the
		// next LoadScene empties.
		if (vDATA != null)
			m_dicOBJs[strPath] = vDATA;

		return vDATA;
	}

	public T Instantiate<T>(string strPath) where T : UnityEngine.Object
	{
		T vDATA = Load<T>(strPath);
		// Clones the loaded original; null when nothing was found.
		return vDATA == null ? null : Instantiate(vDATA);
	}

	//! 씬이 바뀌어도 남겨 둔다
	public T LoadGlobalOBJ<T>(string strPath) where T : UnityEngine.Object
	{
		T vDATA = Load<T>(strPath);
		if (vDATA != null)
		{
			// Moved, not copied, between caches, so the clear in LoadScene does not drop it.
			m_dicGlobalOBJs[strPath] = vDATA;
			m_dicOBJs.Remove(strPath);
		}
		return vDATA;
	}

	//! 프리팹을 미리 읽는다 : 진행률 fMIN ~ fMIN+fRANGE
	public IEnumerator PreLoadOBJs(List<string> vPATHs, float fMIN, float fRANGE)
	{
		TM_ProgressValue vValue = new TM_ProgressValue();
		vValue.a_fValue = fMIN;
		// The value is registered before the empty check, so an empty list still reports its whole
		// range.
		TM_Progress.a_inst.Add(vValue);

		if (vPATHs == null || vPATHs.Count < 1)
		{
			vValue.a_fValue = fMIN + fRANGE;
			yield break;
		}

		for (int i = 0; i < vPATHs.Count; ++i)
		{
			Load<GameObject>(vPATHs[i]);
			// With 4 paths, fMIN 0.2 and fRANGE 0.6, progress reads 0.35 after the first prefab
			// and 0.8 after the last.
			vValue.a_fValue = fMIN + fRANGE * (i + 1) / vPATHs.Count;
			// One prefab per frame.
			yield return null;
		}
	}

	//! 로그인 뒤 : 캐릭터 모델 등 전역 오브젝트를 읽고 아이템 아이콘 원본을 만든다
	public IEnumerator InitGlobalOBJs()
	{
		// The global chart warm-up runs on every call over the full 0..1 range; only the icon
		// creation below is done once.
		yield return StartCoroutine(TM_GlobalChartMGR.a_inst.WarmingUP(0f, 1f));

		if (m_vItemIconCtrl != null)
			yield break;

		// Instantiated through Load, so the icon prefab also lands in the per-scene cache.
		GameObject vOBJ = Instantiate<GameObject>(TM_Constant.m_strItemIconUI);
		if (vOBJ == null)
			yield break;

		// Parented to this manager with its local transform kept, so it lives as long as the
		// manager.
		vOBJ.transform.SetParent(transform, false);
		m_vItemIconCtrl = vOBJ.GetComponent<TM_ItemIconCtrl>();
	}

	//! 상점 배너/버튼 그림, 다국어 파일 : 받아서 배너 폴더에 저장
	public IEnumerator LoadRemoteAssetFromWWW(List<UnityEngine.Object> vASSETs, TM_WebDownData vData)
	{
		if (vASSETs == null || vData == null || string.IsNullOrEmpty(vData.a_strURL))
			yield break;

		// The download object is disposed when the block ends, early exits included.
		using (TM_WWW vWWW = new TM_WWW(vData.a_strURL))
		{
			yield return vWWW.WaitForWWW();
			if (vWWW.a_bERROR || vWWW.a_vBytes == null)
				yield break;

			string strPath = a_strShopBannerPath + GetRemoteAssetName(vData.a_strFileName);
			// CreateDirectory does nothing when the folder already exists.
			Directory.CreateDirectory(a_strShopBannerPath);
			File.WriteAllBytes(strPath, vWWW.a_vBytes);

			// The saved bytes are then turned into an asset, and a later LoadRemoteAssetFromLocal
			// can read the same file.
			AddRemoteAsset(vASSETs, vData, vWWW.a_vBytes);
		}
	}

	public IEnumerator LoadRemoteAssetFromLocal(List<UnityEngine.Object> vASSETs, TM_WebDownData vData)
	{
		if (vASSETs == null || vData == null)
			yield break;

		string strPath = a_strShopBannerPath + GetRemoteAssetName(vData.a_strFileName);
		// A missing file adds nothing; the frame is still yielded.
		if (File.Exists(strPath))
			AddRemoteAsset(vASSETs, vData, File.ReadAllBytes(strPath));
		yield return null;
	}

	protected void AddRemoteAsset(List<UnityEngine.Object> vASSETs, TM_WebDownData vData, byte[] vBytes)
	{
		// Localization downloads become a TextAsset of the bytes decoded as UTF-8; everything else
		// is treated as an image.
		if (vData.a_eType == TM_WebDownloadType.localization)
		{
			vASSETs.Add(new TextAsset(Encoding.UTF8.GetString(vBytes)));
			return;
		}

		// The 2x2 texture is a starting size that LoadImage replaces; bytes it cannot decode add
		// nothing.
		Texture2D vTexture = new Texture2D(2, 2);
		if (vTexture.LoadImage(vBytes))
			vASSETs.Add(vTexture);
	}

	#endregion

	#region LOCAL CONFIG

	private const string m_strBundleVersionKEY		= "Bundle Version";
	private const string m_strWorldServerKEY		= "World Server";
	private const string m_strAccountIDKEY			= "Account ID";
	private const string m_strAccountTypeKEY		= "Account Type";
	private const string m_strArenaPremiumKEY		= "Arena Premium";
	private const string m_strArenaDoNotSeeKEY		= "Arena DoNotSee";
	private const string m_strAutoPlayKEY			= "Auto Play";
	/// <summary>
	/// Keys ending in a space get a suffix: "Use Boost " + 0 gives "Use Boost 0", and the potion
	/// keys take "Subjugate" or "BattleField".
	/// </summary>
	private const string m_strBoostKEY				= "Use Boost ";
	private const string m_strAutoPotionStateKEY	= "Auto Potion State ";
	private const string m_strAutoPotionKEY			= "Auto Potion ";
	private const string m_strSubjugate				= "Subjugate";
	private const string m_strBattleField			= "BattleField";
	private const string m_strInviteKEY				= "BattleField Invite";
	private const string m_strExplanationKEY		= "Explanation ";
	private const string m_strUpgradeOneLevelKEY	= "Upgrade One Level";
	private const string m_strClassLevelKEY			= "Class Level ";
	private const string m_strFeedbackFlagKEY		= "Feedback Flag";
	private const string m_strFeedbackClearKEY		= "Feedback Clear 3_7";
	private const string m_strFeedbackTimeKEY		= "Feedback Afterwards";
	private const string m_strNaverCafeKEY			= "Naver Cafe";
	private const string m_strTutorialKEY			= "Tutorial ";
	private const string m_strBGMKEY				= "BGM Volume";
	private const string m_strEffectKEY				= "Effect Volume";
	private const string m_strGameSoundKEY			= "Game Sound";
	private const string m_strGraphicKEY			= "Graphic Quality";
	private const string m_strVibrationKEY			= "Vibration";
	private const string m_strAutoVibrationKEY		= "Auto Expedition Vibration";
	private const string m_strAutoCloseKEY			= "Auto Close Screen";
	private const string m_strHelmetKEY				= "Helmet Hide";
	private const string m_strRTDuelKEY				= "Realtime Duel Invite";
	private const string m_strControllerKEY			= "Controller Fixed";

	/// <summary>
	/// Size of the class level array, saved as keys "Class Level 0" to "Class Level 2".
	/// </summary>
	private const int		m_iSlotCount			= 3;
	/// <summary>
	/// Compared with SystemInfo.systemMemorySize, which Unity reports in megabytes.
	/// </summary>
	private const int		m_iLowDeviceMemory		= 2048;		// MB

	protected TM_ShopPriceType	m_eArenaPremiumType				= TM_ShopPriceType.arenakey;
	protected bool				m_bArenaDoNotSeeAgain			= false;
	protected TM_AutoPlayType	m_eAutoPlayType					= TM_AutoPlayType.none;
	protected int[]				m_vUseBoost						= new int[3];					// gold, exp, item
	protected int				m_iSubjugateAutoUsePotionState	= 0;
	protected int				m_iBattleFieldAutoUsePotionState= 0;
	protected int				m_iSubjugateAutoUsePotion		= 30;							// HP %
	protected int				m_iBattleFieldAutoUsePotion		= 30;
	protected bool				m_bBattleFieldInviteOption		= true;
	/// <summary>
	/// One flag per TM_ExplanatinTYPE value, written to storage only by SaveCheckExplanation.
	/// </summary>
	protected bool[]			m_vCheckExplanation				= new bool[(int)TM_ExplanatinTYPE.Count];
	protected bool				m_bSelectUpgradeOneLevel		= false;
	protected int[]				m_vClassLevel					= new int[m_iSlotCount];
	protected TM_FeedbackFlag	m_eFeedbackFlag					= TM_FeedbackFlag.DontTry;
	protected int				m_iFeedbackStageClear3_7		= 0;
	/// <summary>
	/// Stays at MinValue unless a stored value parses.
	/// </summary>
	protected DateTime			m_dtFeedbackAfterWardsSec		= DateTime.MinValue;
	protected int				m_iNaverCafeApp					= 0;
	protected int				m_iBackGroundMusicVolume		= 4;							// 슬라이더 단계 0~4
	protected int				m_iEffectVolume					= 4;
	protected int				m_iGameSoundVolume				= 100;							// %
	protected int				m_iGraphicQuality				= 0;
	protected int				m_iVibration					= 1;
	protected int				m_iAutoExpeditionVibration		= 1;
	protected int				m_iAutoCloseScreen				= 0;
	protected int				m_iHelmetHide					= 0;
	protected bool				m_bRealtimeDuelInvite			= false;						// 실시간 대전 초대 거절
	protected bool				m_bControllerFixed				= false;

	public TM_ShopPriceType	a_eArenaPremiumType					{ get { return m_eArenaPremiumType; } set { m_eArenaPremiumType = value; } }
	public bool				a_bArenaDoNotSeeAgain				{ get { return m_bArenaDoNotSeeAgain; } set { m_bArenaDoNotSeeAgain = value; } }
	public TM_AutoPlayType	a_eAutoPlayType						{ get { return m_eAutoPlayType; } set { m_eAutoPlayType = value; } }
	public int				a_iUseGoldBoost						{ get { return m_vUseBoost[0]; } set { m_vUseBoost[0] = value; } }
	public int				a_iUseExpBoost						{ get { return m_vUseBoost[1]; } set { m_vUseBoost[1] = value; } }
	public int				a_iUseItemBoost						{ get { return m_vUseBoost[2]; } set { m_vUseBoost[2] = value; } }
	public int				a_iSubjugateAutoUsePotionState		{ get { return m_iSubjugateAutoUsePotionState; } set { m_iSubjugateAutoUsePotionState = value; } }
	public int				a_iBattleFieldAutoUsePotionState	{ get { return m_iBattleFieldAutoUsePotionState; } set { m_iBattleFieldAutoUsePotionState = value; } }
	public int				a_SubjugateAutoUsePotion			{ get { return m_iSubjugateAutoUsePotion; } set { m_iSubjugateAutoUsePotion = value; } }
	public int				a_BattleFieldAutoUsePotion			{ get { return m_iBattleFieldAutoUsePotion; } set { m_iBattleFieldAutoUsePotion = value; } }
	public bool				a_BattleFieldInviteOption			{ get { return m_bBattleFieldInviteOption; } set { m_bBattleFieldInviteOption = value; } }
	public bool				a_CheckSuppressionExplanation		{ get { return m_vCheckExplanation[(int)TM_ExplanatinTYPE.Suppression]; } set { m_vCheckExplanation[(int)TM_ExplanatinTYPE.Suppression] = value; } }
	public bool				a_CheckBattlefieldExplanation		{ get { return m_vCheckExplanation[(int)TM_ExplanatinTYPE.Battlefield]; } set { m_vCheckExplanation[(int)TM_ExplanatinTYPE.Battlefield] = value; } }
	public bool				a_CheckRaidExplanation				{ get { return m_vCheckExplanation[(int)TM_ExplanatinTYPE.Raid]; } set { m_vCheckExplanation[(int)TM_ExplanatinTYPE.Raid] = value; } }
	public bool				a_CheckKayaExplanation				{ get { return m_vCheckExplanation[(int)TM_ExplanatinTYPE.Kaya]; } set { m_vCheckExplanation[(int)TM_ExplanatinTYPE.Kaya] = value; } }
	public bool				a_CheckDailyExplanation				{ get { return m_vCheckExplanation[(int)TM_ExplanatinTYPE.Daily]; } set { m_vCheckExplanation[(int)TM_ExplanatinTYPE.Daily] = value; } }
	public bool				a_CheckArenaExplanation				{ get { return m_vCheckExplanation[(int)TM_ExplanatinTYPE.Arena]; } set { m_vCheckExplanation[(int)TM_ExplanatinTYPE.Arena] = value; } }
	public bool				a_CheckGuildExplanation				{ get { return m_vCheckExplanation[(int)TM_ExplanatinTYPE.Guild]; } set { m_vCheckExplanation[(int)TM_ExplanatinTYPE.Guild] = value; } }
	public bool				a_bSelectUpgradeOneLevel			{ get { return m_bSelectUpgradeOneLevel; } set { m_bSelectUpgradeOneLevel = value; } }
	/// <summary>
	/// Returns the live array; SaveClassLevel stores whatever callers wrote into it.
	/// </summary>
	public int[]			a_iClassLevel						{ get { return m_vClassLevel; } }
	public TM_FeedbackFlag	a_eFeedbackFlag						{ get { return m_eFeedbackFlag; } set { m_eFeedbackFlag = value; } }
	public int				a_iFeedbackStageClear3_7			{ get { return m_iFeedbackStageClear3_7; } set { m_iFeedbackStageClear3_7 = value; } }
	public DateTime			a_dtFeedbackAfterWardsSec			{ get { return m_dtFeedbackAfterWardsSec; } set { m_dtFeedbackAfterWardsSec = value; } }
	public int				a_iNaverCafeApp						{ get { return m_iNaverCafeApp; } set { m_iNaverCafeApp = value; } }
	/// <summary>
	/// Any nonzero stored value enables the widget.
	/// </summary>
	public bool				a_bUseCafeWidget					{ get { return m_iNaverCafeApp != 0; } }
	/// <summary>
	/// Evaluated on each read: under 2048 MB counts as low.
	/// </summary>
	public bool				a_bIsLowDevice						{ get { return SystemInfo.systemMemorySize < m_iLowDeviceMemory; } }
	public int				a_BackGroundMusicVolume				{ get { return m_iBackGroundMusicVolume; } set { m_iBackGroundMusicVolume = value; } }
	public int				a_EffectVolume						{ get { return m_iEffectVolume; } set { m_iEffectVolume = value; } }
	public int				a_iGameSoundVolume					{ get { return m_iGameSoundVolume; } set { m_iGameSoundVolume = value; } }
	public int				a_GraphicQuality					{ get { return m_iGraphicQuality; } set { m_iGraphicQuality = value; } }
	public int				a_Vibration							{ get { return m_iVibration; } set { m_iVibration = value; } }
	public int				a_AutoExpeditionVibration			{ get { return m_iAutoExpeditionVibration; } set { m_iAutoExpeditionVibration = value; } }
	public int				a_AutoCloseScreen					{ get { return m_iAutoCloseScreen; } set { m_iAutoCloseScreen = value; } }
	public int				a_HelmetHide						{ get { return m_iHelmetHide; } set { m_iHelmetHide = value; } }
	public bool				a_bRealtimeDuelInvite				{ get { return m_bRealtimeDuelInvite; } set { m_bRealtimeDuelInvite = value; } }
	public bool				a_ControllerFixed					{ get { return m_bControllerFixed; } set { m_bControllerFixed = value; } }

	/// <summary>
	/// Booleans are stored as 1 or 0; any nonzero stored value reads as true.
	/// </summary>
	protected static bool GetBOOL(string strKEY, bool bDefault)	{ return PlayerPrefs.GetInt(strKEY, bDefault ? 1 : 0) != 0; }
	protected static void SetBOOL(string strKEY, bool bValue)		{ PlayerPrefs.SetInt(strKEY, bValue ? 1 : 0); }

	protected virtual void LoadLocalConfig()
	{
		// Each read falls back to the field's current value, so keys never saved keep the initial
		// defaults.
		m_iBundleVersion				= PlayerPrefs.GetInt(m_strBundleVersionKEY, m_iBundleVersion);
		m_iWorldServerID				= PlayerPrefs.GetInt(m_strWorldServerKEY, m_iWorldServerID);
		m_eArenaPremiumType				= (TM_ShopPriceType)PlayerPrefs.GetInt(m_strArenaPremiumKEY, (int)m_eArenaPremiumType);
		m_bArenaDoNotSeeAgain			= GetBOOL(m_strArenaDoNotSeeKEY, m_bArenaDoNotSeeAgain);
		m_eAutoPlayType					= (TM_AutoPlayType)PlayerPrefs.GetInt(m_strAutoPlayKEY, (int)m_eAutoPlayType);
		for (int i = 0; i < m_vUseBoost.Length; ++i)
			m_vUseBoost[i]				= PlayerPrefs.GetInt(m_strBoostKEY + i, m_vUseBoost[i]);
		m_iSubjugateAutoUsePotionState	= PlayerPrefs.GetInt(m_strAutoPotionStateKEY + m_strSubjugate, m_iSubjugateAutoUsePotionState);
		m_iBattleFieldAutoUsePotionState= PlayerPrefs.GetInt(m_strAutoPotionStateKEY + m_strBattleField, m_iBattleFieldAutoUsePotionState);
		m_iSubjugateAutoUsePotion		= PlayerPrefs.GetInt(m_strAutoPotionKEY + m_strSubjugate, m_iSubjugateAutoUsePotion);
		m_iBattleFieldAutoUsePotion		= PlayerPrefs.GetInt(m_strAutoPotionKEY + m_strBattleField, m_iBattleFieldAutoUsePotion);
		m_bBattleFieldInviteOption		= GetBOOL(m_strInviteKEY, m_bBattleFieldInviteOption);
		for (int i = 0; i < m_vCheckExplanation.Length; ++i)
			m_vCheckExplanation[i]		= GetBOOL(m_strExplanationKEY + (TM_ExplanatinTYPE)i, m_vCheckExplanation[i]);
		m_bSelectUpgradeOneLevel		= GetBOOL(m_strUpgradeOneLevelKEY, m_bSelectUpgradeOneLevel);
		for (int i = 0; i < m_vClassLevel.Length; ++i)
			m_vClassLevel[i]			= PlayerPrefs.GetInt(m_strClassLevelKEY + i, m_vClassLevel[i]);
		m_eFeedbackFlag					= (TM_FeedbackFlag)PlayerPrefs.GetInt(m_strFeedbackFlagKEY, (int)m_eFeedbackFlag);
		m_iFeedbackStageClear3_7		= PlayerPrefs.GetInt(m_strFeedbackClearKEY, m_iFeedbackStageClear3_7);
		long lTime = 0;
		// The time is stored as its DateTime.ToBinary value in text; a missing or unparsable
		// string leaves the previous value.
		if (long.TryParse(PlayerPrefs.GetString(m_strFeedbackTimeKEY, string.Empty), out lTime))
			m_dtFeedbackAfterWardsSec	= DateTime.FromBinary(lTime);
		m_iNaverCafeApp					= PlayerPrefs.GetInt(m_strNaverCafeKEY, m_iNaverCafeApp);
		m_iBackGroundMusicVolume		= PlayerPrefs.GetInt(m_strBGMKEY, m_iBackGroundMusicVolume);
		m_iEffectVolume					= PlayerPrefs.GetInt(m_strEffectKEY, m_iEffectVolume);
		m_iGameSoundVolume				= PlayerPrefs.GetInt(m_strGameSoundKEY, m_iGameSoundVolume);
		// The fallback is Unity's current quality level, not the field.
		m_iGraphicQuality				= PlayerPrefs.GetInt(m_strGraphicKEY, QualitySettings.GetQualityLevel());
		m_iVibration					= PlayerPrefs.GetInt(m_strVibrationKEY, m_iVibration);
		m_iAutoExpeditionVibration		= PlayerPrefs.GetInt(m_strAutoVibrationKEY, m_iAutoExpeditionVibration);
		m_iAutoCloseScreen				= PlayerPrefs.GetInt(m_strAutoCloseKEY, m_iAutoCloseScreen);
		m_iHelmetHide					= PlayerPrefs.GetInt(m_strHelmetKEY, m_iHelmetHide);
		m_bRealtimeDuelInvite			= GetBOOL(m_strRTDuelKEY, m_bRealtimeDuelInvite);
		m_bControllerFixed				= GetBOOL(m_strControllerKEY, m_bControllerFixed);

		// Steps through every TM_WebDownloadType value from banner to button_img, then reads
		// localization separately; each version defaults to 0.
		for (TM_WebDownloadType eType = TM_WebDownloadType.banner; eType <= TM_WebDownloadType.button_img; ++eType)
			TM_ShopMGR.a_inst.SetWebDownVER(eType, PlayerPrefs.GetInt(GetWebDownKEY(eType), 0));
		TM_ShopMGR.a_inst.SetWebDownVER(TM_WebDownloadType.localization, PlayerPrefs.GetInt(GetWebDownKEY(TM_WebDownloadType.localization), 0));
	}

	protected static string GetWebDownKEY(TM_WebDownloadType eType)
	{
		// Any type other than the three listed maps to the localization key.
		switch (eType)
		{
		case TM_WebDownloadType.banner:			return TM_ShopMGR.m_strBannerVersionKEY;
		case TM_WebDownloadType.package:		return TM_ShopMGR.m_strPackageVersionKEY;
		case TM_WebDownloadType.button_img:		return TM_ShopMGR.m_strButtonVersionKEY;
		default:								return TM_ShopMGR.m_strLocalizaionVersionKEY;
		}
	}

	//! 설정 전부와 패치 버전을 저장한다
	public void SaveLocalConfig(int iBundleVersion)
	{
		// The bundle version is updated in memory before being written.
		m_iBundleVersion = iBundleVersion;

		PlayerPrefs.SetInt(m_strBundleVersionKEY, m_iBundleVersion);
		PlayerPrefs.SetInt(m_strWorldServerKEY, m_iWorldServerID);
		// Account ID and type come from the account control, matching what Initialize reads back.
		PlayerPrefs.SetString(m_strAccountIDKEY, TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strAccountID);
		PlayerPrefs.SetInt(m_strAccountTypeKEY, (int)TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eAccountType);
		PlayerPrefs.SetInt(m_strArenaPremiumKEY, (int)m_eArenaPremiumType);
		SetBOOL(m_strArenaDoNotSeeKEY, m_bArenaDoNotSeeAgain);
		PlayerPrefs.SetInt(m_strAutoPlayKEY, (int)m_eAutoPlayType);
		for (int i = 0; i < m_vUseBoost.Length; ++i)
			PlayerPrefs.SetInt(m_strBoostKEY + i, m_vUseBoost[i]);
		PlayerPrefs.SetInt(m_strAutoPotionStateKEY + m_strSubjugate, m_iSubjugateAutoUsePotionState);
		PlayerPrefs.SetInt(m_strAutoPotionStateKEY + m_strBattleField, m_iBattleFieldAutoUsePotionState);
		PlayerPrefs.SetInt(m_strAutoPotionKEY + m_strSubjugate, m_iSubjugateAutoUsePotion);
		PlayerPrefs.SetInt(m_strAutoPotionKEY + m_strBattleField, m_iBattleFieldAutoUsePotion);
		SetBOOL(m_strInviteKEY, m_bBattleFieldInviteOption);
		// Explanation, upgrade, class level, feedback and tutorial values are not written here;
		// their own Save methods handle them.
		PlayerPrefs.SetInt(m_strNaverCafeKEY, m_iNaverCafeApp);
		PlayerPrefs.SetInt(m_strBGMKEY, m_iBackGroundMusicVolume);
		PlayerPrefs.SetInt(m_strEffectKEY, m_iEffectVolume);
		PlayerPrefs.SetInt(m_strGameSoundKEY, m_iGameSoundVolume);
		PlayerPrefs.SetInt(m_strGraphicKEY, m_iGraphicQuality);
		PlayerPrefs.SetInt(m_strVibrationKEY, m_iVibration);
		PlayerPrefs.SetInt(m_strAutoVibrationKEY, m_iAutoExpeditionVibration);
		PlayerPrefs.SetInt(m_strAutoCloseKEY, m_iAutoCloseScreen);
		PlayerPrefs.SetInt(m_strHelmetKEY, m_iHelmetHide);
		SetBOOL(m_strRTDuelKEY, m_bRealtimeDuelInvite);
		SetBOOL(m_strControllerKEY, m_bControllerFixed);

		for (TM_WebDownloadType eType = TM_WebDownloadType.banner; eType <= TM_WebDownloadType.button_img; ++eType)
			PlayerPrefs.SetInt(GetWebDownKEY(eType), TM_ShopMGR.a_inst.GetWebDownVER(eType));
		PlayerPrefs.SetInt(GetWebDownKEY(TM_WebDownloadType.localization), TM_ShopMGR.a_inst.GetWebDownVER(TM_WebDownloadType.localization));

		// PlayerPrefs.Save writes everything set above to storage at once.
		PlayerPrefs.Save();
	}

	public void SaveCheckExplanation(TM_ExplanatinTYPE eType)
	{
		// Out-of-range types are ignored.
		if (eType < 0 || eType >= TM_ExplanatinTYPE.Count)
			return;

		// Only this one flag is written, under the same key LoadLocalConfig reads.
		SetBOOL(m_strExplanationKEY + eType, m_vCheckExplanation[(int)eType]);
		PlayerPrefs.Save();
	}

	public void SaveSelectUpgradeOneLevel()
	{
		SetBOOL(m_strUpgradeOneLevelKEY, m_bSelectUpgradeOneLevel);
		PlayerPrefs.Save();
	}

	public void SaveBattleFieldInviteFlag(int iFlag)
	{
		// Any nonzero flag enables invites.
		m_bBattleFieldInviteOption = iFlag != 0;
		SetBOOL(m_strInviteKEY, m_bBattleFieldInviteOption);
		PlayerPrefs.Save();
	}

	public void SaveSuppressionAutoUsePotionValue(int iPercent)
	{
		m_iSubjugateAutoUsePotion = iPercent;
		PlayerPrefs.SetInt(m_strAutoPotionKEY + m_strSubjugate, iPercent);
		PlayerPrefs.Save();
	}

	public void SaveBattleFieldAutoUsePotionValue(int iPercent)
	{
		m_iBattleFieldAutoUsePotion = iPercent;
		PlayerPrefs.SetInt(m_strAutoPotionKEY + m_strBattleField, iPercent);
		PlayerPrefs.Save();
	}

	public void SaveClassLevel()
	{
		for (int i = 0; i < m_vClassLevel.Length; ++i)
			PlayerPrefs.SetInt(m_strClassLevelKEY + i, m_vClassLevel[i]);
		PlayerPrefs.Save();
	}

	public void SaveFeedbackRelation()
	{
		PlayerPrefs.SetInt(m_strFeedbackFlagKEY, (int)m_eFeedbackFlag);
		PlayerPrefs.SetInt(m_strFeedbackClearKEY, m_iFeedbackStageClear3_7);
		// Stored as text because the ToBinary value is a long; LoadLocalConfig parses it back.
		PlayerPrefs.SetString(m_strFeedbackTimeKEY, m_dtFeedbackAfterWardsSec.ToBinary().ToString());
		PlayerPrefs.Save();
	}

	public void SaveNaverCafeApp()
	{
		PlayerPrefs.SetInt(m_strNaverCafeKEY, m_iNaverCafeApp);
		PlayerPrefs.Save();
	}

	// 튜토리얼 완료 : 차트 데이터의 a_USE, 저장 대상(a_UseSave)이면 기억한다
	public void SaveTutorial(TM_TutorialTYPE eType)
	{
		List<TM_TutorialData> vLIST = null;
		// An unknown type or an empty list does nothing.
		if (!TM_TutorialData.a_dicTutorial.TryGetValue(eType, out vLIST) || vLIST == null || vLIST.Count < 1)
			return;

		// Every entry of the type is marked used in memory, even when nothing is stored.
		for (int i = 0; i < vLIST.Count; ++i)
			vLIST[i].a_USE = true;

		// Only the first entry's a_UseSave decides whether the mark is stored.
		if (!vLIST[0].a_UseSave)
			return;

		// The key is "Tutorial " plus the numeric type, so type 5 gives "Tutorial 5", the same key
		// LoadTutorial reads.
		PlayerPrefs.SetInt(m_strTutorialKEY + (int)eType, 1);
		PlayerPrefs.Save();
	}

	// 같은 그룹(strGroupName)의 튜토리얼을 모두 완료한다
	public void SaveTutorialGroup(TM_TutorialTYPE eType)
	{
		List<TM_TutorialData> vLIST = null;
		if (!TM_TutorialData.a_dicTutorial.TryGetValue(eType, out vLIST) || vLIST == null || vLIST.Count < 1)
			return;

		// The group comes from the first entry; without one, only this type is saved.
		string strGroup = vLIST[0].a_strGroupName;
		if (string.IsNullOrEmpty(strGroup))
		{
			SaveTutorial(eType);
			return;
		}

		// Walks a copied list of the dictionary's pairs; every type whose first entry names the
		// same group is saved, this type included.
		foreach (KeyValuePair<TM_TutorialTYPE, List<TM_TutorialData>> vPair in new List<KeyValuePair<TM_TutorialTYPE, List<TM_TutorialData>>>(TM_TutorialData.a_dicTutorial))
		{
			if (vPair.Value != null && vPair.Value.Count > 0 && vPair.Value[0].a_strGroupName == strGroup)
				SaveTutorial(vPair.Key);
		}
	}

	public void LoadTutorial()
	{
		foreach (KeyValuePair<TM_TutorialTYPE, List<TM_TutorialData>> vPair in TM_TutorialData.a_dicTutorial)
		{
			if (vPair.Value == null)
				continue;

			// Missing keys read as 0, so a type never stored is reset to unused even if
			// SaveTutorial marked it in memory.
			bool bUSE = PlayerPrefs.GetInt(m_strTutorialKEY + (int)vPair.Key, 0) != 0;
			for (int i = 0; i < vPair.Value.Count; ++i)
				vPair.Value[i].a_USE = bUSE;
		}
	}

	// 한 번만 보여 주는 메시지 : 메시지 차트의 strConfigKEY 로 기억한다
	public void SaveMessageReuse(int iMessageID)
	{
		List<TM_MessageData> vLIST = null;
		if (!TM_MessageData.a_dicMessageDATA.TryGetValue(iMessageID, out vLIST) || vLIST == null || vLIST.Count < 1)
			return;

		// Every entry for the message is marked reused in memory before the key check.
		for (int i = 0; i < vLIST.Count; ++i)
			vLIST[i].a_iReuse = 1;

		// Without a config key the mark lasts only for this run.
		if (string.IsNullOrEmpty(vLIST[0].a_strConfigKEY))
			return;

		PlayerPrefs.SetInt(vLIST[0].a_strConfigKEY, 1);
		PlayerPrefs.Save();
	}

	public void LoadMessageReuse()
	{
		foreach (List<TM_MessageData> vLIST in TM_MessageData.a_dicMessageDATA.Values)
		{
			if (vLIST == null || vLIST.Count < 1 || string.IsNullOrEmpty(vLIST[0].a_strConfigKEY))
				continue;

			// A missing key reads as 0 and overwrites any in-memory mark.
			int iReuse = PlayerPrefs.GetInt(vLIST[0].a_strConfigKEY, 0);
			for (int i = 0; i < vLIST.Count; ++i)
				vLIST[i].a_iReuse = iReuse;
		}
	}

	#endregion

	#region RESULT VERIFY

	//! 스테이지 결과 검증값 : MD5(결과값 + 기기 ID) 의 16진 문자열 (서버가 같은 방법으로 다시 만들어 비교한다)
	public string MakeVerifyCode(long lResultFlag)
	{
		using (MD5 vMD5 = MD5.Create())
		{
			// The input is the decimal text of the flag followed by the device identifier, as
			// UTF-8; a flag of 42 hashes "42" plus the identifier.
			byte[] vHASH = vMD5.ComputeHash(Encoding.UTF8.GetBytes(lResultFlag.ToString() + SystemInfo.deviceUniqueIdentifier));
			// BitConverter.ToString gives dash-separated upper-case pairs; removing the dashes and
			// lowercasing yields 32 hex characters.
			return BitConverter.ToString(vHASH).Replace("-", string.Empty).ToLower();
		}
	}

	//! 스테이지 결과값 인코딩 : 결과값 XOR (MD5(기기 ID) 의 앞 8 byte), 서버가 같은 값으로 되돌린다
	public long EncodeResultFlag(long lResultFlag)
	{
		using (MD5 vMD5 = MD5.Create())
		{
			byte[] vHASH = vMD5.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
			// The first 8 hash bytes, read as a long in the platform's byte order, form the mask;
			// XOR undoes itself, so encoding twice returns the original flag.
			return lResultFlag ^ BitConverter.ToInt64(vHASH, 0);
		}
	}

	#endregion

	#region GUARD

	//! 서비스 상태 확인(tm_service_status)의 Flag 가 1 미만 : 이 빌드(체험판 번호)에는 서비스가 허락되지 않았다 -> 중지
	public void RUOPQWURJFJK79875JKLJ()
	{
		// The bit stays set, so KLJLPIOIPRQWJFLAJ45654897713URQO stops again if the run continues.
		m_iGuard |= m_iGuardService;
		StopGame();
	}

	//! 능력치 재계산 값이 다르다(변조, 서버에는 BADGIRL 보고됨) -> 중지
	public void GHJKJFLASJUOWQR13456789132156()
	{
		// Sets bit 2; with both bits set the logged guard value is 3.
		m_iGuard |= m_iGuardCheat;
		StopGame();
	}

	//! 로비 / 스테이지 선택 화면 진입 점검 : 위 점검에 걸린 실행은 더 진행하지 못한다
	public void KLJLPIOIPRQWJFLAJ45654897713URQO()
	{
		if (m_iGuard != 0)
			StopGame();
	}

	/// <summary>
	/// CallerMemberName fills strGuard with the calling method's name, so the log shows which guard
	/// method stopped the game.
	/// </summary>
	protected void StopGame([System.Runtime.CompilerServices.CallerMemberName] string strGuard = "")
	{
		Debug.LogError("TM_ResMGR." + strGuard + " : service stopped (guard " + m_iGuard + ")");

		// A time scale of 0 freezes time-scaled updates, and Application.Quit is ignored in the
		// editor, so there the game stays frozen.
		Time.timeScale = 0f;
		Application.Quit();
	}

	#endregion
}
