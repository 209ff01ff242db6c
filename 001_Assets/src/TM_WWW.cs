/*
 * Wraps a legacy WWW request behind null-checking accessors. WaitForWWW is a coroutine that yields
 * each frame until the request is done or has an error, and Dispose releases the request, after
 * which accessors return null or 0 and a_bERROR returns true.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class TM_WWW : IDisposable // not using 'using'
{
	protected WWW m_vWWW = null;
	
	public TM_WWW(string strURL,byte[] vPostData,Dictionary<string,string> vHeader)
	{
		m_vWWW = new WWW(strURL,vPostData,vHeader);
	}

	public TM_WWW(string strURL)
	{
		m_vWWW = new WWW(strURL);
	}
	
	public virtual IEnumerator WaitForWWW()
	{
		while(!a_bERROR && !m_vWWW.isDone)
			yield return null;

		if(a_bERROR)
			TM_Log.Warning(this,a_strError);
	}

	public AssetBundle a_vAssetBundle
	{
		get{return m_vWWW == null ? null : m_vWWW.assetBundle;}
	}

	public string a_strError
	{
		get{return m_vWWW == null ? null : m_vWWW.error;}
	}

	public string a_strData
	{
		get{return m_vWWW == null ? null : m_vWWW.text;}
	}

	public string a_strURL
	{
		get{return m_vWWW == null ? null : m_vWWW.url;}
	}

	public byte[] a_vBytes
	{
		get{return m_vWWW == null ? null : m_vWWW.bytes;}
	}

	public bool a_bERROR
	{
		// True when there is no request or its error text is non-empty.
		get{return m_vWWW != null && string.IsNullOrEmpty(m_vWWW.error) ? false : true;}
	}

	public int a_iSize
	{
		get{return m_vWWW == null ? 0 : m_vWWW.size;}
	}

	public float a_fProgress
	{
		get{return m_vWWW == null ? 0 : m_vWWW.progress;}
	}

	public virtual JSONNode GetJSON()
	{
		// Parses the body only when there is a request with no error.
		return m_vWWW == null || !string.IsNullOrEmpty(m_vWWW.error) ? null : JSON.Parse(m_vWWW.text);
	}

	public virtual void Dispose()
	{
		if(m_vWWW != null)
		{
			m_vWWW.Dispose();
			m_vWWW = null;
		}
	}
}
