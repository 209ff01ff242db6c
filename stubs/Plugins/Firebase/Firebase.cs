// Stand-in for the Firebase SDK (not its code): the dependency check, Firebase Auth signing in the local
// account from a Google credential, and Messaging handing out this device's registration token.
using System;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableOther }

	public static class FirebaseApp
	{
		// Nothing is missing here: no Google Play services are needed.
		public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }
		public static Task FixDependenciesAsync() { return Task.CompletedTask; }
	}
}

namespace Firebase.Auth
{
	public class Credential
	{
		internal readonly string m_strIDToken;
		internal Credential(string strIDToken) { m_strIDToken = strIDToken; }
	}

	public static class GoogleAuthProvider
	{
		public static Credential GetCredential(string strIDToken, string strAccessToken) { return new Credential(strIDToken); }
	}

	public class FirebaseUser
	{
		readonly FirebaseAuth m_vAuth;
		internal FirebaseUser(FirebaseAuth vAuth, string strUserID) { m_vAuth = vAuth; UserId = strUserID; }

		public string UserId { get; private set; }

		public Task DeleteAsync()
		{
			if (m_vAuth.CurrentUser == this)
			{
				m_vAuth.SignOut();
			}
			return Task.CompletedTask;
		}
	}

	public class FirebaseAuth
	{
		public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

		public FirebaseUser CurrentUser { get; private set; }

		// The Google ID token names the account (the sign-in stand-in issues the local account's id).
		public Task<FirebaseUser> SignInWithCredentialAsync(Credential vCredential)
		{
			if (vCredential == null || string.IsNullOrEmpty(vCredential.m_strIDToken))
			{
				return Task.FromException<FirebaseUser>(new ArgumentException("The credential has no ID token."));
			}
			CurrentUser = new FirebaseUser(this, vCredential.m_strIDToken);
			return Task.FromResult(CurrentUser);
		}

		public void SignOut() { CurrentUser = null; }
	}
}

namespace Firebase.Messaging
{
	public class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs(string strToken) { Token = strToken; }
		public string Token { get; private set; }
	}

	public static class FirebaseMessaging
	{
		static EventHandler<TokenReceivedEventArgs> s_vTokenReceived;
		static readonly string s_strToken = "local-fcm-" + Guid.NewGuid().ToString("N");

		// A new listener is handed the device's registration token on a later frame.
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				s_vTokenReceived += value;
				PluginStandIns.Post(() =>
				{
					if (s_vTokenReceived != null && Array.IndexOf(s_vTokenReceived.GetInvocationList(), value) >= 0)
					{
						value(null, new TokenReceivedEventArgs(s_strToken));
					}
				});
			}
			remove { s_vTokenReceived -= value; }
		}
	}
}
