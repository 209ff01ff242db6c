/*
 * Draws an integer as a row of cloned digit sprites with an optional sign, centred on this object.
 * Reset stores the number and, when the component is enabled and a template sprite is set, writes
 * one sprite per digit from the ones digit upward through ResetDIGIT, which draws on the pool that
 * GetDIGIT grows. TrimDIGITs then destroys unused clones, and UpdateColor copies the colour of the
 * SpriteRenderer that Awake hides onto every clone.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("TMComponent/Number Ctrl")]
public class TM_NumberCtrl : TM_SimpleComp
{
	protected const int m_iMinusSign = 11;
	/// <summary>
	/// Codes 10 and 11 pick the sign sprites in ResetDIGIT; 10 also serves as the decimal base in
	/// Reset.
	/// </summary>
	protected const int m_iPlusSign = 10;

	[SerializeField]
	protected UIPlayTween m_vTweenGroup;
	[SerializeField]
	protected UISprite m_vDIGIT;
	[SerializeField]
	protected SpriteRenderer m_vColorCtrl;
	[SerializeField]
	protected bool m_bWithSign;

	protected bool m_bEnabled;
	protected int m_iNumber;
	protected bool m_bFinished = true;

	protected List<UISprite> m_vDIGITs = new List<UISprite>();
	protected Color m_vColor = Color.white;

	public bool a_bEnabled { get { return m_bEnabled; } set { m_bEnabled = value; } }
	public bool a_bFinished { get { return m_bFinished; } set { m_bFinished = value; } }
	public UIPlayTween a_vTweenGroup { get { return m_vTweenGroup; } }
	public int a_iNumber { get { return m_iNumber; } }

	protected override void Awake()
	{
		base.Awake();

		if(m_vColorCtrl != null)
		{
			m_vColorCtrl.enabled = false;
		}
	}

	protected virtual UISprite GetDIGIT(int iIndex)
	{
		// Clones are created on demand up to the requested index and kept for reuse; new clones
		// are tinted only when a colour source is set.
		while(m_vDIGITs.Count <= iIndex)
		{
			UISprite vDIGIT = GameObject.Instantiate(m_vDIGIT);

			if(m_vColorCtrl != null)
			{
				vDIGIT.color = m_vColor;
			}

			vDIGIT.transform.Rotate(0f, 180f, 0f, Space.World);
			vDIGIT.transform.SetParent(transform, false);

			m_vDIGITs.Add(vDIGIT);
		}

		return m_vDIGITs[iIndex];
	}

	protected virtual void TrimDIGITs(int iCount)
	{
		if(iCount >= m_vDIGITs.Count)
		{
			return;
		}

		for(int i = iCount; i < m_vDIGITs.Count; i++)
		{
			if(m_vDIGITs[i] != null)
			{
				GameObject.Destroy(m_vDIGITs[i].gameObject);
			}
		}

		m_vDIGITs.RemoveRange(iCount, (m_vDIGITs.Count - iCount));
	}

	protected virtual int ResetDIGIT(int iIndex, int iDigit)
	{
		// Codes outside 0 to 11 create no sprite and add zero width.
		if(iDigit < 0 || iDigit > m_iMinusSign)
		{
			return 0;
		}

		var vDIGIT = GetDIGIT(iIndex);

		switch(iDigit)
		{
		case m_iMinusSign:
			vDIGIT.spriteName = "num_-";
			break;

		case m_iPlusSign:
			vDIGIT.spriteName = "num_+";
			break;

		default:
			vDIGIT.spriteName = "num_" + iDigit;
			break;
		}

		vDIGIT.MakePixelPerfect();

		return vDIGIT.width;
	}

	protected virtual void Add(int iAdd)
	{
		Reset(m_iNumber + iAdd);
	}

	public virtual void Reset(int iNumber)
	{
		m_iNumber = iNumber;

		if(m_vDIGIT == null || !m_bEnabled)
		{
			return;
		}

		var fPosX = 0f;
		var iDigit = 0;

		var iCalc = iNumber;
		if(iCalc < 0)
		{
			iCalc = -iCalc;
		}

		// The do-while writes one digit even for 0, so zero shows as a single sprite.
		do
		{
			fPosX += ResetDIGIT(iDigit, (iCalc % m_iPlusSign));
			iCalc /= m_iPlusSign;

			++iDigit;
		}
		while(iCalc > 0);

		if(m_iNumber < 0)
		{
			fPosX += ResetDIGIT(iDigit, m_iMinusSign);
			++iDigit;
		}
		else if(m_bWithSign)
		{
			fPosX += ResetDIGIT(iDigit, m_iPlusSign);
			++iDigit;
		}

		TrimDIGITs(iDigit);

		// Half the total width is the start offset: for -42 with widths 10, 10 and 8, sprites 2, 4
		// and minus land at x -14, -4 and 6.
		fPosX /= 2f;

		foreach(var pair in m_vDIGITs)
		{
			pair.transform.localPosition = (fPosX * Vector3.left);
			fPosX -= pair.width;
		}
	}

	public virtual void UpdateColor()
	{
		if(m_vColorCtrl == null || m_vDIGITs == null || m_vColor == m_vColorCtrl.color)
		{
			return;
		}

		m_vColor = m_vColorCtrl.color;

		foreach(UISprite vUISprite in m_vDIGITs)
		{
			vUISprite.color = m_vColor;
		}
	}
}
