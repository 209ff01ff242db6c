/*
 * Signs the player in through Firebase with Google credentials and settles the account ID. InitMGR
 * checks Firebase dependencies and then hands off to InitializeFirebase, which either prompts
 * first (device accounts, or after a sign-out or revoke) or starts Google sign-in at once through
 * a static Android Java class. The ID token from that sign-in becomes a Firebase credential, and
 * the Firebase user ID becomes the account ID. When the ID is settled, OnChangeAccIDCompleted
 * saves the local config and runs the callback given to InitMGR. The file also holds the
 * per-session raid, continuity-reward and territory configs, plus data classes for raid
 * companions, friends and territory members.
 */
using UnityEngine;
using System.Collections;
using Firebase.Auth;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;


public class TM_AccountMGR : TM_SimpleMGR
{
	/// <summary>
	/// Holder for the single instance that a_inst returns.
	/// </summary>
	static TM_SingletonOBJ< TM_AccountMGR > m_vInstance = new TM_SingletonOBJ< TM_AccountMGR >();
	
	/// <summary>
	/// Static, so every instance shares one Java class handle. Awake creates it and
	/// OnApplicationQuit disposes of it. While it is null, each Google call is skipped without any
	/// message.
	/// </summary>
	protected static 	AndroidJavaClass			m_vIGoogleAuth = null;
	/// <summary>
	/// Stays UnavailableOther until InitMGR runs its first check.
	/// </summary>
	protected			Firebase.DependencyStatus	m_eDependencyStatus = Firebase.DependencyStatus.UnavailableOther;
	protected 			FirebaseAuth				m_vFireBaseAuth;
	protected			FirebaseUser 				m_vFireBaseUser;
	/// <summary>
	/// Saved by InitMGR and run by OnChangeAccIDCompleted once the account ID is settled.
	/// </summary>
	protected			EventDelegate				m_onFinish;
	/// <summary>
	/// Set by onSignout and onRevoke. InitializeFirebase then asks before signing in again rather
	/// than starting Google login automatically.
	/// </summary>
	protected			bool						m_bSignout;
	
	/// <summary>
	/// These method names are passed to CreateEventDelegate so that popup buttons call methods by
	/// name. Renaming GoogleLogout, GoogleRevoke or GoogleLogin silently breaks the buttons that
	/// use them.
	/// </summary>
	protected const		string						m_strGoogleLogoutFN		= "GoogleLogout";
	protected const		string						m_strGoogleRevokeFN		= "GoogleRevoke";
	protected const		string						m_strGoogleLoginFN		= "GoogleLogin";
	protected const 	string						m_strGoToLoginFN		= "GoToLogin";
	protected const 	string						m_strGuestLoginFN		= "GuestLogin";
	/// <summary>
	/// Sent as the first argument of every ExecCMD call, together with the sign-in type.
	/// </summary>
	protected const		string						m_strAppID				= "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";
	

	protected			TM_RaidConfig				m_vRaidConfig 			= null;
	protected			TM_ContinuityReward			m_vContinuityReward		= null;
	protected			TM_TerritoryConfig			m_vTerritoryConfig		= null;
	
	
	/// <summary>
	/// ExecCMD is the only static Java method invoked. It receives the app ID and a TM_SignInType
	/// value cast to int.
	/// </summary>
	protected const 	string						m_strJavaClassName 		= "com.bramerex.travialib.GoogleAuth";
	protected const 	string						m_strJavaClassFN 		= "ExecCMD";
	
	
	public static TM_AccountMGR		a_inst
	{
		get
		{
			return m_vInstance.a_inst;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		// The handle is created only when null, so a later instance reuses the existing one
		// instead of replacing it.
		if( m_vIGoogleAuth == null )
		{
			m_vIGoogleAuth = new AndroidJavaClass( m_strJavaClassName );
		}
	}
	
	protected override void OnApplicationQuit()
	{
		base.OnApplicationQuit();
		
		if( m_vIGoogleAuth != null )
		{
			// Nulling the handle after Dispose turns any later GoogleLogin, GoogleLogout or
			// GoogleRevoke into a no-op.
			m_vIGoogleAuth.Dispose();
			m_vIGoogleAuth = null;
		}
	}
	
	public void InitMGR( EventDelegate onFinish = null )
	{
		m_eDependencyStatus = Firebase.FirebaseApp.CheckDependencies();
		// Stored before any asynchronous step so that the callback is still available when sign-in
		// finishes later.
		m_onFinish			= onFinish;

		if( m_eDependencyStatus != Firebase.DependencyStatus.Available )
		{
			// The continuation checks dependencies again. If they are available it proceeds to
			// InitializeFirebase; otherwise the retry button re-runs InitMGR by name and the quit
			// button closes the application.
			Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(
			task =>
				{	
					m_eDependencyStatus = Firebase.FirebaseApp.CheckDependencies();
					if( m_eDependencyStatus == Firebase.DependencyStatus.Available )
					{
						InitializeFirebase();
					}
					else
					{						
						TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, Localization.Get("text_key_ui_login_error"),
															new string[]{ "text_key_ui_popup_retry", "text_key_ui_quit" },
					                                      	new EventDelegate[][]
					                                      	{
																new EventDelegate[]{	CreateEventDelegate( this, "InitMGR"),		},									
																new EventDelegate[]{	CreateEventDelegate( TM_UIBase.a_vCurrentUI, "QuitApplication") },
					                                      	}, true );
					}
				}
			);
		}
		else
		{
			InitializeFirebase();
		}
	}
	
	/// <summary>
	/// Signs out of Firebase only if the auth object exists, forgets the user, and asks the Java
	/// side to sign out of Google. It drops the raid and territory configs but keeps the continuity
	/// reward.
	/// </summary>
	public void			SignoutFirebase()
	{
		if( m_vFireBaseAuth != null )
		{
			m_vFireBaseAuth.SignOut();
		}
        m_vFireBaseUser = null;
		
		GoogleLogout();
		
		m_vRaidConfig 		= null;
		m_vTerritoryConfig	= null;
	}
	
	/// <summary>
	/// Waits one frame, saves the local config with the current bundle version, and only then runs
	/// the stored finish callback.
	/// </summary>
	public IEnumerator	OnChangeAccIDCompleted()
	{
		yield return null;
		
		TM_ResMGR.a_inst.SaveLocalConfig( TM_ResMGR.a_iBundleVersion );
		
		if( m_onFinish != null )
		{
			m_onFinish.Execute();
		}
	}
	
	/// <summary>
	/// Caches the default FirebaseAuth, which onSigninSuccess depends on. Device accounts, and any
	/// account after a sign-out or revoke, get a continue-or-quit prompt whose continue button
	/// calls GoogleLogin. All other accounts go straight to GoogleLogin.
	/// </summary>
	protected void	InitializeFirebase()
	{
		if (m_vFireBaseAuth == null)
		{
			m_vFireBaseAuth = FirebaseAuth.DefaultInstance;
		}

		if( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eAccountType == TM_AccountType.device )
		{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, Localization.Get("text_key_ui_login_init"),
												new string[]{ "text_key_ui_continue", "text_key_ui_quit" },
					                          	new EventDelegate[][]
					                          	{
													new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleLoginFN) },									
													new EventDelegate[]{	CreateEventDelegate( TM_UIBase.a_vCurrentUI, "QuitApplication") },
					                          	}, true );
			
			// Without this return, a device account that is also flagged as signed out would be
			// shown a second identical prompt.
			return;
		}
	    
		if( m_bSignout )
		{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, Localization.Get("text_key_ui_login_init"),
												new string[]{ "text_key_ui_continue", "text_key_ui_quit" },
					                          	new EventDelegate[][]
					                          	{
													new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleLoginFN) },									
													new EventDelegate[]{	CreateEventDelegate( TM_UIBase.a_vCurrentUI, "QuitApplication") },
					                          	}, true );
		}
		else
		{
			GoogleLogin();
		}
	}
	
	#region Firebase - Android
	
	/// <summary>
	/// Asks the Java side to sign in (type 0). The result comes back as a string to onSigninSuccess
	/// or onSigninFailed.
	/// </summary>
	protected void		GoogleLogin()
	{
		if( m_vIGoogleAuth != null )
		{
			m_vIGoogleAuth.CallStatic( m_strJavaClassFN, m_strAppID, (int)TM_SignInType.signin );
		}
	}

	protected void		GoogleLogout()
	{
		if( m_vIGoogleAuth != null )
		{
			m_vIGoogleAuth.CallStatic( m_strJavaClassFN, m_strAppID, (int)TM_SignInType.signout );
		}
	}
	
	protected void		GoogleRevoke()
	{
		if( m_vIGoogleAuth != null )
		{
			m_vIGoogleAuth.CallStatic(m_strJavaClassFN, m_strAppID, (int)TM_SignInType.revoke );
		}
	}
	
	/// <summary>
	/// Lets the player choose between Google login and guest play. The guest button calls
	/// GusetLoginSuccess by name.
	/// </summary>
	protected void		GuestLogin()
	{
		TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, Localization.Get("text_key_ui_login_guest"),
											new string[]{ "text_key_ui_google", "text_key_ui_guest" },
				                          	new EventDelegate[][]
				                          	{
												new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleLoginFN) },									
												new EventDelegate[]{	CreateEventDelegate( this, "GusetLoginSuccess") },
				                          	}, true );
	}

	/// <summary>
	/// A guest is a device account whose ID is Unity's SystemInfo.deviceUniqueIdentifier.
	/// Completion then runs directly, with no Firebase step.
	/// </summary>
	protected void		GusetLoginSuccess()
	{
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eAccountType	= TM_AccountType.device;
		TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strAccountID	= SystemInfo.deviceUniqueIdentifier;
				
		StartCoroutine( OnChangeAccIDCompleted() );
	}
	
	protected void		onSigninFailed( string strResult )
	{
		// An empty or null result shows the generic error text. Otherwise the faulted text is
		// shown with the result string appended, and retry calls GoogleLogin again.
		TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, String.IsNullOrEmpty(strResult) ? Localization.Get("text_key_ui_login_error") : Localization.Get("text_key_ui_login_faulted") + strResult,
											new string[]{ "text_key_ui_popup_retry", "text_key_ui_quit" },
				                          	new EventDelegate[][]
				                          	{
												new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleLoginFN) },									
												new EventDelegate[]{	CreateEventDelegate( TM_UIBase.a_vCurrentUI, "QuitApplication") },
				                          	}, true );	
	}
	
	/// <summary>
	/// Exchanges a Google ID token for a Firebase credential, passing null as the access token, and
	/// signs in asynchronously with HandleSigninResult as the continuation. An empty token shows
	/// the retry-or-quit error instead.
	/// </summary>
	protected void		onSigninSuccess( string strIDToken )
	{
		if ( !String.IsNullOrEmpty(strIDToken) )
		{
			Credential vCredential = GoogleAuthProvider.GetCredential( strIDToken, null );
			// Requires InitializeFirebase to have run first, since m_vFireBaseAuth is set only
			// there.
			m_vFireBaseAuth.SignInWithCredentialAsync( vCredential ).ContinueWith( HandleSigninResult );
		}
		else
		{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, Localization.Get("text_key_ui_login_error"),
												new string[]{ "text_key_ui_popup_retry", "text_key_ui_quit" },
					                          	new EventDelegate[][]
					                          	{
													new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleLoginFN) },									
													new EventDelegate[]{	CreateEventDelegate( TM_UIBase.a_vCurrentUI, "QuitApplication") },
					                          	}, true );	
		}
	}

	/// <summary>
	/// The retry button calls GoogleLogout by name. The second button is given null, so it carries
	/// no action.
	/// </summary>
	protected void		onSignoutFailed( string strResult )
	{
		TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, String.IsNullOrEmpty(strResult) ? Localization.Get("text_key_ui_logout_error") : Localization.Get("text_key_ui_logout_faulted") + strResult,
											new string[]{ "text_key_ui_popup_retry", "text_key_ui_cancel" },
				                          	new EventDelegate[][]
				                          	{
												new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleLogoutFN) },									
												null,
				                          	}, true );
	}
	
	/// <summary>
	/// The result string is ignored. The flag makes the next InitializeFirebase prompt before
	/// signing in, and the login scene is then loaded.
	/// </summary>
	protected void		onSignout( string strResult )
	{
		m_bSignout = true;
		GoToLogin();
	}
	
	
	protected void		onRevokeFailed( string strResult )	
	{
		// Same pattern as a sign-out failure, but retry calls GoogleRevoke.
		TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, String.IsNullOrEmpty(strResult) ? Localization.Get("text_key_ui_accountbreak_error") : Localization.Get("text_key_ui_accountbreak_faulted") + strResult,
											new string[]{ "text_key_ui_popup_retry", "text_key_ui_cancel" },
				                          	new EventDelegate[][]
				                          	{
												new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleRevokeFN) },									
												null,
				                          	}, true );
	}
	
	protected void		onRevoke( string strResult )	
	{
		m_bSignout = true;
		GoToLogin();
	}
	
	/// <summary>
	/// Canceled and faulted are tested before IsCompleted because a Task counts as completed in
	/// both of those cases too. Only the last branch has a valid Result.
	/// </summary>
	void				HandleSigninResult( Task<FirebaseUser> authTask )
	{
	  	if ( authTask.IsCanceled )
	  	{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, Localization.Get("text_key_ui_login_canceled"),
												new string[]{ "text_key_ui_popup_retry", "text_key_ui_quit" },
				                          	new EventDelegate[][]
				                          	{
												new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleLoginFN) },									
												new EventDelegate[]{	CreateEventDelegate( TM_UIBase.a_vCurrentUI, "QuitApplication") },
				                          	}, true );
	  	}
	  	else if ( authTask.IsFaulted )
	  	{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.TwoButton, String.IsNullOrEmpty(authTask.Exception.ToString()) ? Localization.Get("text_key_ui_login_error") : Localization.Get("text_key_ui_login_faulted") + authTask.Exception.ToString(),
												new string[]{ "text_key_ui_popup_retry", "text_key_ui_quit" },
				                          	new EventDelegate[][]
				                          	{
												new EventDelegate[]{	CreateEventDelegate( this, m_strGoogleLoginFN) },									
												new EventDelegate[]{	CreateEventDelegate( TM_UIBase.a_vCurrentUI, "QuitApplication") },
				                          	}, true );
	  	}
	  	else if ( authTask.IsCompleted )
	  	{
			m_vFireBaseUser = authTask.Result;
			switch( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eAccountType )
			{
			case TM_AccountType.device:
		  		// A device account is moved to the Firebase user ID through the account API
		  		// coroutine, with the type changed to google. The completion step is not started
		  		// here.
		  		StartCoroutine( TM_GlobalChartMGR.a_inst.a_vAccountCtrl.DoAPI_CHANGE_ACCID( m_vFireBaseUser.UserId, TM_AccountType.google ) );
				break;
				
			default:
				// Non-device accounts take the Firebase user ID and the google type directly, and
				// then finish at once.
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_strAccountID	= m_vFireBaseUser.UserId;
				TM_GlobalChartMGR.a_inst.a_vAccountCtrl.a_eAccountType	= TM_AccountType.google;
				
				StartCoroutine( OnChangeAccIDCompleted() );
				break;
			}
	  	}
	}
	
	/// <summary>
	/// Handles the result of the re-sign-in that comes before account deletion. Success deletes the
	/// current Firebase user, with HandleDeleteResult as the continuation. Failures show one-button
	/// notices with no actions.
	/// </summary>
	void 				HandleDeleteSigninResult( Task<FirebaseUser> authTask )
	{
	  	if ( authTask.IsCanceled )
	  	{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.OneButton, Localization.Get("text_key_ui_accountbreak_canceled"),
												new string[]{ "text_key_ui_ok" },
				                          		null, true );
	  	}
	  	else if ( authTask.IsFaulted )
	  	{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.OneButton, String.IsNullOrEmpty(authTask.Exception.ToString()) ? Localization.Get("text_key_ui_accountbreak_error") : Localization.Get("text_key_ui_accountbreak_faulted") + authTask.Exception.ToString(),
												new string[]{ "text_key_ui_ok" },
				                          	null, true );
	  	}
	  	else if ( authTask.IsCompleted )
	  	{
            // CurrentUser is read from the auth object at this moment, not from m_vFireBaseUser.
            m_vFireBaseAuth.CurrentUser.DeleteAsync().ContinueWith( HandleDeleteResult );
	  	}		
	}
	
	void				HandleDeleteResult( Task authTask )
	{
	  	if ( authTask.IsCanceled )
	  	{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.OneButton, Localization.Get("text_key_ui_accountbreak_canceled"),
												new string[]{ "text_key_ui_ok" },
				                          		null, true );
	  	}
	  	else if ( authTask.IsFaulted )
	  	{
			TM_UIBase.a_vCurrentUI.MessageBox(	TM_MBType.OneButton, String.IsNullOrEmpty(authTask.Exception.ToString()) ? Localization.Get("text_key_ui_accountbreak_error") : Localization.Get("text_key_ui_accountbreak_faulted") + authTask.Exception.ToString(),
												new string[]{ "text_key_ui_ok" },
				                          	null, true );
	  	}
	  	else if ( authTask.IsCompleted )
	  	{
			// After the Firebase user is deleted, Google access is revoked through the Java side
			// (type 2).
			GoogleRevoke();
	  	}		
	}

	void				GoToLogin()
	{
		// Goes to the login scene by way of the loading scene, with zero position and rotation
		// vectors.
		TM_ResMGR.a_inst.LoadScene( "ui_scene_login", "ui_scene_load", null, Vector3.zero, Vector3.zero );
	}

	#endregion
	
	/// <summary>
	/// Sets vCharDB.a_iChapterID from the cleared mission stages. Perfect, NotBad and Good count as
	/// cleared, and other results or stage types change nothing. For each cleared stage, the
	/// chapter becomes that of the next stage, or the stage's own chapter when it has no next, and
	/// the method returns at that last stage. For example, a cleared stage in chapter 2 whose next
	/// stage is in chapter 3 sets 3. Later cleared stages in the dictionary's enumeration order
	/// overwrite earlier ones.
	/// </summary>
	public void			CalcClearStage( TM_CharacterDB vCharDB )
	{
		if( vCharDB == null )
		{
			// A null character DB leaves everything unchanged.
			return;
		}
		
		Dictionary< int, TM_StageDB >	dicSTAGEs = vCharDB.a_dicSTAGEs;
		
		foreach( TM_StageDB vSTAGE in dicSTAGEs.Values )
		{
			if( vSTAGE == null || vSTAGE.a_vStageData == null )
			{
				continue;
			}
			
			if( vSTAGE.a_vStageData.a_eType == TM_StageType.mission )
			{
				switch( vSTAGE.a_eResult )
				{
				case TM_StageResult.Perfect:
				case TM_StageResult.NotBad:
				case TM_StageResult.Good:
					vCharDB.a_iChapterID = vSTAGE.a_vStageData.a_vNext == null ? vSTAGE.a_vStageData.a_iChapter : vSTAGE.a_vStageData.a_vNext.a_iChapter;

					if( vSTAGE.a_vStageData.a_vNext == null )
					{
						return;
					}

					break;
				}
			}
		}
	}
	
	/// <summary>
	/// SignoutFirebase resets this to null.
	/// </summary>
	public TM_RaidConfig	a_vRaidConfig
	{
		get
		{
			return m_vRaidConfig;
		}
		set
		{
			m_vRaidConfig = value;
		}
	}
	
	public TM_ContinuityReward a_vContinuityReward {
		get {
			return m_vContinuityReward;
		}
		set {
			m_vContinuityReward = value;
		}
	}
	
	public TM_TerritoryConfig a_vTerritoryConfig {
		get {
			return m_vTerritoryConfig;
		}
		set {
			m_vTerritoryConfig = value;
		}
	}
	
	/// <summary>
	/// These values are sent to the Java ExecCMD as plain ints, so they must match what the Java
	/// side expects: 0 sign in, 1 sign out, 2 revoke.
	/// </summary>
	private enum TM_SignInType
	{
		signin	= 0,
		signout	= 1,
		revoke	= 2,
		count	= 3,
	}
}

/// <summary>
/// Raid settings for the session. Difficulty and reward select remain at their count values until
/// ResetConfig sets them.
/// </summary>
public class TM_RaidConfig
{
	protected int							m_iGambleGroupID	= 0;
	protected List<TM_RaidAlong>			m_vALONGs			= new List<TM_RaidAlong>();
	protected TM_RaidStageDifficulty 		m_eDifficulty 		= TM_RaidStageDifficulty.count;
	
	protected TM_RaidRewardKindType				m_eRewardSelect		= TM_RaidRewardKindType.count;
	
	public TM_RaidConfig()
	{
	}

  	/// <summary>
  	/// Overwrites every field. The list is cleared and then refilled element by element, so it does
  	/// not keep the caller's array, though the elements themselves are shared. A null vALONGs array
  	/// throws inside the foreach after the list has already been cleared.
  	/// </summary>
  	public void ResetConfig(TM_RaidRewardKindType eReward, int iGambleGroupID, TM_RaidStageDifficulty eDifficulty, TM_RaidAlong[] vALONGs)
  	{	
    	m_iGambleGroupID 	= iGambleGroupID;
	  	m_eDifficulty 		= eDifficulty;
	  	m_eRewardSelect		= eReward;
	    m_vALONGs.Clear();
	        
	    foreach( TM_RaidAlong vALONG in vALONGs )
	    {
	      m_vALONGs.Add(vALONG);
	    }
  	}		
			
  	
	public TM_RaidAlong[] 	a_vALONGs
	{
		get
		{
			return TM_Util.ListToArray<TM_RaidAlong>( m_vALONGs );
		}
	}
	
	public int				a_iGambleGroupID
	{
		get
		{
			return m_iGambleGroupID;
		}
	}
	
	public TM_RaidRewardKindType a_eRewardSelect
	{
		get
		{
			return m_eRewardSelect;
		}
	}
	
	public TM_RaidStageDifficulty a_eDifficulty		{ get { return m_eDifficulty; }	    }
}

/// <summary>
/// One raid companion. The constructor sets gear, skills, experience, class, nickname and guild
/// data. Position and rotation start at zero, relation at none, and range and account number at 0
/// until their setters are used.
/// </summary>
public class TM_RaidAlong
{
    protected TM_GearItem[]	        m_vITEMs;
    protected TM_CharSkillBase[]	m_vSKILLs;
    protected TM_ClassType			m_eClassType;
    protected TM_RelationType		m_eRelationType 	= TM_RelationType.none;
    protected float					m_fRange;
    protected long					m_lExp;
    protected long					m_lAccNo;

    protected Vector3				m_vPosition			= Vector3.zero;
    protected Vector3				m_vRotation			= Vector3.zero;

    protected string				m_strNickName		= string.Empty;
    protected string            	m_strGuildName      = string.Empty;
    protected int                	m_iGuildSymbolID    = -1;

    public TM_RaidAlong( TM_GearItem[] vITEMs, TM_CharSkillBase[] vSKILLs, long lExp, TM_ClassType eClassType, string strNicName, string strGuildName, int iGuildSymbolID )
    {
        m_vITEMs 			= vITEMs;
        m_vSKILLs 			= vSKILLs;
        m_lExp				= lExp;
        m_eClassType 		= eClassType;
        m_strNickName 		= strNicName;
        m_strGuildName 		= strGuildName;
        m_iGuildSymbolID 	= iGuildSymbolID;
    }

    public TM_GearItem[]	a_vITEMs
    {
        get { return m_vITEMs; }
        set { m_vITEMs = value; }
    }

    public TM_CharSkillBase[] a_vSKILLs
    {
        get { return m_vSKILLs; }
        set { m_vSKILLs = value; }
    }

    public TM_ClassType a_eClassType
    {
        get { return m_eClassType; }
        set { m_eClassType = value; }
    }

    public TM_RelationType a_eRelationType
    {
        get { return m_eRelationType; }
        set { m_eRelationType = value; }
    }

    public Vector3 a_vPosition
    {
        get { return m_vPosition; }
        set { m_vPosition = value; }
    }

    public Vector3 a_vRotation
    {
        get { return m_vRotation; }
        set { m_vRotation = value; }
    }

    public float a_fRange
    {
        get { return m_fRange; }
        set { m_fRange = value; }
    }

    public string a_strNickName
    {
        get { return m_strNickName; }
        set { m_strNickName = value; }
    }

    public string a_strGuildName
    {
        get { return m_strGuildName; }
        set { m_strGuildName= value; }
    }

    public int a_iGuildSymbolID
    {
        get { return m_iGuildSymbolID; }
        set { m_iGuildSymbolID= value; }
    }

    public long a_lExp
    {
        get { return m_lExp; }
        set { m_lExp = value; }
    }

    public long a_lAccNo
    {
        get { return m_lAccNo; }
        set { m_lAccNo = value; }
    }
}

public class TM_ContinuityReward
{
	public long		m_lExp;
	public long		m_lGold;   
	public int		m_iMinGrade;
	public int 		m_iMaxGrade;
	/// <summary>
	/// Always allocated with exactly 8 entries, all starting at 0.
	/// </summary>
	public int[]	m_iGradeCount = new int[8];
}

public class TM_FriendInfo
{
	private long	m_lFriendAccNo;
	private long	m_lExp;
	private string	m_strFriendName = string.Empty;
	private int		m_iGameDB;
	private int 	m_iLastLoginTime;
	private int		m_iHeartSendTime;

	private TM_ClassType m_eClassType;
	
	private const string m_strFriendAccNoKEY	    = "Friend ID";
	private const string m_strFriendNameKEY			= "Friend Name";
	private const string m_strFriendGameDBKEY		= "Game DB";
	private const string m_strFriendLastLoginTimeKEY= "Login Date";
	private const string m_strFriendSendTimeKEY		= "Heart Date";
	private const string m_strFirendExpKEY			= "Exp";
	private const string m_strFirendClassIDKEY		= "Class ID";
	
	
	public TM_FriendInfo()
	{
		
	}
	
	/// <summary>
	/// A null node leaves the object unchanged. Only account number, name, game DB, login time and
	/// heart time are read from the node. Experience and class are filled later by TryTailDATA or
	/// Init.
	/// </summary>
	public void	FromJSON( SimpleJSON.JSONNode vDATA )
	{
		if( vDATA == null )
		{
			return;				
		}
		
		m_lFriendAccNo		= TM_JSONCtrl.GetLONG	( vDATA, m_strFriendAccNoKEY);
		m_strFriendName		= TM_JSONCtrl.Get   	( vDATA, m_strFriendNameKEY);
		m_iGameDB			= TM_JSONCtrl.GetINT	( vDATA, m_strFriendGameDBKEY);
		m_iLastLoginTime 	= TM_JSONCtrl.GetINT	( vDATA, m_strFriendLastLoginTimeKEY);
		m_iHeartSendTime 	= TM_JSONCtrl.GetINT	( vDATA, m_strFriendSendTimeKEY);
	}

	/// <summary>
	/// Applies experience and class only when the account number matches, and reports whether it
	/// did. For example, an entry for account 100 given 101 returns false and stays unchanged.
	/// </summary>
	public bool	TryTailDATA(long lAccNo, long lExp, TM_ClassType eClassType )
	{
		if( m_lFriendAccNo != lAccNo )
		{
			return false;
		}
		
		m_lExp			= lExp;
		m_eClassType    = eClassType;
		
		return true;
	}
	
	/// <summary>
	/// The login and heart times default to 0 when omitted.
	/// </summary>
	public void	Init( long lFriendAccNo, long lExp, string strFriendName, int iGameDB, TM_ClassType eClassType, int iLastLoginTime = 0, int iHeartSendTime = 0 )
	{
		m_lFriendAccNo		= lFriendAccNo;
		m_lExp				= lExp;
		m_strFriendName		= strFriendName;
		m_iGameDB			= iGameDB;
		m_eClassType	    = eClassType;
		m_iLastLoginTime	= iLastLoginTime;
		m_iHeartSendTime	= iHeartSendTime;
	}
	
	public long a_lFriendAccNo
	{
		get
		{
			return m_lFriendAccNo;
		}
		
		set
		{
			m_lFriendAccNo = value;
		}
	}
	
	public long a_lExp
	{
		get{ return m_lExp;}
		set{m_lExp = value;}
	}
	
	public string a_strFriendName
	{
		get
		{
			return m_strFriendName;
		}
		set
		{
			m_strFriendName = value;	
		}
	}
	
	public int a_iGameDB
	{
		get
		{
			return m_iGameDB;
		}
		set
		{
			m_iGameDB = value;
		}
	}
	
	public int a_iLastLoginTime
	{
		get
		{
			return m_iLastLoginTime;
		}
		
		set
		{
			m_iLastLoginTime = value;
		}
	}
	
	public int a_iHeartSendTime
	{
		get
		{
			return m_iHeartSendTime;
		}
		set
		{
			m_iHeartSendTime = value;
		}
	}
	
	public TM_ClassType a_eClassType
	{
		get
		{
			return m_eClassType;
		}
		set
		{
			m_eClassType = value;
		}
	}
}

public class TM_TerritoryConfig
{
	protected string				        m_strPlunderNameKey 		= string.Empty;
	protected bool					        m_bPlunderDefence 			= false;
	
	/// <summary>
	/// Exposed only through a getter, so callers change the member list in place.
	/// </summary>
	protected List<TM_TerritoryAlong> 		m_vTerritoryMemberList 		= new List<TM_TerritoryAlong>();
	/// <summary>
	/// Starts at 1, not 0.
	/// </summary>
	protected int					        m_iAlongTerritoryID 		= 1;
	protected string				        m_strPlunderAttackGuild 	= string.Empty;
	protected bool					        m_bPlunderEndCheck 			= false;
	
	public TM_TerritoryConfig()
	{
		
	}
	
	public string a_strPlunderNameKey
	{
		get
		{
			return m_strPlunderNameKey;	
		}
		set
		{
			m_strPlunderNameKey = value;	
		}
	}
	
	public bool a_bPlunderDefence
	{
		get
		{
			return m_bPlunderDefence;	
		}
		set
		{
			m_bPlunderDefence = value;	
		}
	}
	
	public List<TM_TerritoryAlong> a_vTerritoryMemberList
	{
		get
		{
			return m_vTerritoryMemberList;	
		}	
	}
	
	public int a_iAlongTerritoryID
	{
		get
		{
			return m_iAlongTerritoryID;	
		}
		set
		{
			m_iAlongTerritoryID = value;	
		}
	}
	
	public string a_strPlunderAttackGuild
	{
		get
		{
			return m_strPlunderAttackGuild;	
		}
		
		set
		{
			m_strPlunderAttackGuild = value;	
		}
	}
	
	public bool a_bPlunderEndCheck
	{
		get
		{
			return m_bPlunderEndCheck;	
		}
		
		set
		{
			m_bPlunderEndCheck = value;	
		}			
	}
}

/// <summary>
/// Immutable once constructed, since every property is get-only.
/// </summary>
public class TM_TerritoryAlong
{
	protected long			m_lExp;
	protected TM_ClassType 	m_eClassType	= TM_ClassType.count;
	
	protected TM_GearItem[]				m_vGEARs;
	protected TM_CharSkillBase[]		m_vSKILLs;
	protected TM_GuildMember			m_vGuildMember;
	
	public TM_TerritoryAlong(long lExp, TM_ClassType eClass, TM_GearItem[] vGEARs, TM_CharSkillBase[] vSKILLs, TM_GuildMember vGuildMember)
	{
		m_lExp			= lExp;
		m_eClassType	= eClass;
		m_vGEARs		= vGEARs;
		m_vSKILLs		= vSKILLs;
		m_vGuildMember	= vGuildMember;
	}	
	
	public long a_lExp
	{
		get{return m_lExp;}
	}
	
	public TM_ClassType a_eClassType
	{
		get{return m_eClassType;}
	}
	
	public TM_GearItem[] a_vGEARs
	{
		get{return m_vGEARs;}	
	}
	
	public TM_CharSkillBase[] a_vSKILLs
	{
		get{return m_vSKILLs;}
	}
	
	public TM_GuildMember a_vGuildMember
	{
		get{return m_vGuildMember;}
	}			
}
