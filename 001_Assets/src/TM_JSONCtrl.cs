/*
 * Reads and writes SimpleJSON documents in two forms: plain JSON text, and a protected form. In
 * the protected form the JSON is saved as compressed Base64, encoded as ASCII bytes and run
 * through Encryptor with a password. When no password is given, the file name of the path or URL
 * is used, so renaming a protected file without re-saving it changes the key it is read with. The
 * short aliases LoadFromFile, LoadFromWWW and SaveToFile all use the protected form. Field helpers
 * store strings either raw or Base64-wrapped, and the typed getters parse the wrapped form,
 * falling back to a default on failure.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

using SimpleJSON;
using UnityEngine;

// ========================================================================== //
public class TM_JSONCtrl
{
	// ---------------------------------------------------------------------- //
	public	TM_JSONCtrl							() { }
	// ---------------------------------------------------------------------- //
	public	static	JSONNode					LoadFromDataFile	( string strPath, string strPassword )
	{
        // Undoes SaveToDataFile: decrypt the file bytes, read them as ASCII, then decompress and
        // parse. ASCII is enough because Base64 text holds only ASCII characters.
        return JSONNode.LoadFromCompressedBase64(Encoding.ASCII.GetString(Encryptor.DecryptToByte(strPath, strPassword)));
    }
	// ---------------------------------------------------------------------- //
	public	static	JSONNode					LoadFromDataFile	( string strPath )
	{
        // The password defaults to the bare file name: for "Data/items.dat" it is "items.dat", so
        // saving must use the same name.
        return LoadFromDataFile(strPath, Path.GetFileName(strPath));
    }

    // ---------------------------------------------------------------------- //
    public	static	JSONNode					LoadFromDataWWW		( TM_WWW vWWW, string strPassword )
	{
        // Same pipeline as the file version, but over bytes the TM_WWW object already holds.
        return JSONNode.LoadFromCompressedBase64(Encoding.ASCII.GetString(Encryptor.DecryptByteToByte(vWWW.a_vBytes, strPassword)));
    }
	// ---------------------------------------------------------------------- //
	public	static	JSONNode					LoadFromDataWWW		( TM_WWW vWWW )
	{
        // The password comes from the URL through Path.GetFileName, so for ".../data/items.dat" it
        // is "items.dat".
        return LoadFromDataWWW(vWWW, Path.GetFileName(vWWW.a_strURL));
    }
    // ---------------------------------------------------------------------- //
    public static	JSONNode					LoadFromTextFile	( string strPath)
	{
        // This is the plain-text counterpart: no decryption or decompression, just the file's text
        // parsed as JSON.
        return JSON.Parse(File.ReadAllText(strPath));
    }
	// ---------------------------------------------------------------------- //
	public	static	JSONNode					LoadFromTextWWW		( TM_WWW vWWW )
	{
        return vWWW.GetJSON();
    }

    // ---------------------------------------------------------------------- //
    public	static	void						SaveToDataFile		( string strPath, string strPassword, JSONNode vData )
	{
        // Order matters: compress to Base64, encode as ASCII, then encrypt. The loaders undo these
        // steps in reverse, so changing one side alone makes the files unreadable.
        File.WriteAllBytes(strPath, Encryptor.EncryptByteToByte(Encoding.ASCII.GetBytes(vData.SaveToCompressedBase64()), strPassword));
    }
	// ---------------------------------------------------------------------- //
	public	static	void						SaveToDataFile		( string strPath, JSONNode vData )
	{
        SaveToDataFile(strPath, Path.GetFileName(strPath), vData);
    }
    // ---------------------------------------------------------------------- //
    public	static	void						SaveToTextFile		( string strPath, JSONNode vData )
	{
        // This writes the ToString() output unencrypted, so it can be read back only with
        // LoadFromTextFile.
        File.WriteAllText(strPath, vData.ToString());
    }
	
	// ---------------------------------------------------------------------- //
	public	static	JSONNode					LoadFromWWW			( TM_WWW vWWW )
	{
		// These three short names map to the protected variants that use the file name as
		// password, not to the text ones.
		return LoadFromDataWWW(vWWW);
	}
	// ---------------------------------------------------------------------- //
	public	static	JSONNode					LoadFromFile		( string strPath )
	{
		return LoadFromDataFile(strPath);
	}
	
	// ---------------------------------------------------------------------- //
	public	static	void						SaveToFile			( string strPath, JSONNode vData )
	{
		SaveToDataFile(strPath, vData);
	}
	
	// ---------------------------------------------------------------------- //
	public	static	void						SetString			( JSONNode vData, string strKey, string strValue )
	{
		// A null node or key makes the call do nothing, and a null value removes the key instead
		// of storing it.
		if ( strKey == null || vData == null )
		{
			return;
		}
		
		if ( strValue != null )
		{
			vData[strKey] = strValue;
		}
		else
		{
			vData.Remove(strKey);
		}
	}
	// ---------------------------------------------------------------------- //
	public	static	void						SetData				( JSONNode vData, string strKey, string strValue )
	{
		if ( strKey == null || vData == null )
		{
			return;
		}
		
		if ( strValue != null )
		{
            // Stores the UTF-8 bytes as Base64, so "hi" is written as "aGk=". Read it back with
            // GetData or Get, not GetString.
            vData[strKey] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strValue));
		}
		else
		{
			vData.Remove(strKey);
		}
	}
	
	// ---------------------------------------------------------------------- //
	public	static	string						GetString			( JSONNode vData, string strKey )
	{
		// Returns the stored text as it is, so values written by SetData come back still
		// Base64-encoded.
		return vData[strKey];
	}
	// ---------------------------------------------------------------------- //
	public	static	string						GetData				( JSONNode vData, string strKey )
	{
		// Decodes the Base64 written by SetData. A missing key gives null, while a value that is
		// not valid Base64, such as "12" stored by SetString, makes Convert.FromBase64String throw
		// FormatException.
		return vData[strKey] != null ? System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(vData[strKey])) : null;
	}
	
	// ---------------------------------------------------------------------- //
	public	static	void						Set					( JSONNode vData, string strKey, string strValue )
	{
		SetData(vData, strKey, strValue);
	}
	// ---------------------------------------------------------------------- //
	public	static	string						Get					( JSONNode vData, string strKey )
	{
		return GetData(vData, strKey);
	}
	
	// ---------------------------------------------------------------------- //
	public	static	float						GetFLOAT			( JSONNode vData, string strKey, float fDefault = 0.0f )
	{
		float fValue = 0.0f;
		
		// Reads through Get, so the value must have been stored by SetData. A missing key yields
		// null, TryParse then fails, and fDefault is returned after the warning call.
		if ( float.TryParse(Get(vData, strKey), out fValue) == true )
		{
			return fValue;
		}
		else
		{
            TM_Log.Warning(typeof(TM_JSONCtrl));
		}
		
		return fDefault;
	}
	// ---------------------------------------------------------------------- //
	public	static	long						GetLONG				( JSONNode vData, string strKey, long lDefault = 0L )
	{
		long lValue = 0L;
		
		if ( long.TryParse(Get(vData, strKey), out lValue) == true )
		{
			return lValue;
		}
		else
		{
            TM_Log.Warning(typeof(TM_JSONCtrl));
		}
		
		return lDefault;
	}
	// ---------------------------------------------------------------------- //
	public	static	int							GetINT				( JSONNode vData, string strKey, int iDefault = 0 )
	{
		int iValue = 0;
		
		if ( int.TryParse(Get(vData, strKey), out iValue) == true )
		{
			return iValue;
		}
		else
		{
            TM_Log.Warning(typeof(TM_JSONCtrl));
		}
		
		return iDefault;
	}
	// ---------------------------------------------------------------------- //
	public	static	byte						GetBYTE				( JSONNode vData, string strKey, byte btDefault = 0 )
	{
		byte btValue = 0;
		
		// byte.TryParse rejects anything outside 0 to 255, so a stored "300" returns btDefault.
		if ( byte.TryParse(Get(vData, strKey), out btValue) == true )
		{
			return btValue;
		}
		else
		{
            TM_Log.Warning(typeof(TM_JSONCtrl));
		}
		
		return btDefault;
	}
	// ---------------------------------------------------------------------- //
	public	static	DateTime					GetDateTime			( JSONNode vData, string strKey, bool bDefaultMax = false )
	{
		// The default is MaxValue when bDefaultMax is set, otherwise MinValue. It is recomputed on
		// return because a failed TryParse resets vValue to MinValue.
		DateTime vValue = bDefaultMax ? DateTime.MaxValue : DateTime.MinValue;
		
		if ( DateTime.TryParse(Get(vData, strKey), out vValue) == true )
		{
			return vValue;
		}
		else
		{
            TM_Log.Warning(typeof(TM_JSONCtrl));
		}
		
		return bDefaultMax ? DateTime.MaxValue : DateTime.MinValue;
	}
}
