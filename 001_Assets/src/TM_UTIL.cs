/*
 * Static helpers for copying lists, a shared seeded random source, weighted picks, the largest
 * vector component, and packing network object IDs into one long.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TM_Util
{
	/// <summary>
	/// Returns null, not an empty array, for a null or empty list.
	/// </summary>
	public static T[] ListToArray<T>(List<T> vList)
	{
		if(vList == null || vList.Count < 1)
			return null;

		var	vArray = new T[vList.Count];
		for(int i=0;i<vList.Count;i++)
			vArray[i] = vList[i];
		return vArray;
	}

	//! for random
	private static System.Random m_vRandom = new System.Random(TM_GlobalChartMGR.a_inst.a_vAccountCtrl.GetServerDateNow().Millisecond); // not a random but random

	public static void RandomSeed(int iSeed)
	{
		m_vRandom = new System.Random(iSeed);
	}

	public static int Random(int iMin,int iMax)
	{
		return m_vRandom.Next(iMin,iMax);
	}

	public static int Random(this int iMax)
	{
		return m_vRandom.Next(iMax);
	}

	public static int Random()
	{
		return m_vRandom.Next();
	}

	public static Vector3 Pick(Vector3 vPOS,float fRadius)
	{
		// Random direction in whole degrees about the up axis, at a distance of 0 to 100 percent
		// of fRadius in 1 percent steps.
		return vPOS + Quaternion.AngleAxis(Random(360),Vector3.up)*new Vector3(0,0,fRadius*Random(101)/100.0f);
	}

	/// <summary>
	/// Weighted pick of up to iCount distinct indices without replacement; zero or negative weights
	/// are never picked. Example: weights {5,0,5}, iCount 1, draw 7 passes index 0 (sum 5) and
	/// lands on index 2 (sum 10). If iCount is at least the length, every positive index is
	/// returned without drawing.
	/// </summary>
	public static int[] Pick(int[] vRate,int iCount) // not result 0
	{
		if(vRate == null || vRate.Length < 1 || iCount < 1)
			return null;

		List<int> vIDX = new List<int>();

		if(iCount < vRate.Length)
		{
			var	bData = new bool[vRate.Length];
			for(int i=0;i<bData.Length;i++)
				bData[i] = true;

			for(int i=0;i<iCount;i++)
			{
				int iMAX = 0;
				for(int j=0;j<vRate.Length;j++)
				{
					if(bData[j] && vRate[j] > 0)
						iMAX += vRate[j];
				}

				// Stops early once every positive weight is used, so fewer than iCount indices may
				// be returned.
				if(iMAX < 1)
					break;

				int iDEST = Random(iMAX);

				iMAX = 0;
				for(int j=0;j<vRate.Length;j++)
				{
					if(bData[j] && vRate[j] > 0)
					{
						iMAX += vRate[j];
						if(iDEST < iMAX)
						{
							bData[j] = false;
							vIDX.Add(j);
							break;
						}
					}
				}
			}
		}
		else
		{
			for(int i=0;i<vRate.Length;i++)
			{
				if(vRate[i] > 0)
					vIDX.Add(i);
			}
		}

		return ListToArray<int>(vIDX);
	}

	public static float GetMAX(this Vector3 vDATA)
	{
		float fValue = (vDATA.x > vDATA.y) ? vDATA.x : vDATA.y;
		return (fValue > vDATA.z) ? fValue : vDATA.z;
	}
	//! for net objid

	const int	m_iNetHostTypeMAX	= 100;
	const int	m_iNetHostMAX		= 1000000;
	// object : (lObjID*m_iNetHostTypeMAX + iNetHostTYPE) * m_iNetHostMAX + iNetHostID
	// UI : iNetHostID

	const int	m_iUnitTypeMAX		= 10000;
	//! for unittype
	// UnitBase : (eUnitType+1)*m_iUnitTypeMAX 

	public static long ToNetObjID(TM_NetOBJType eNetHostTYPE,long lNetHostID,long lObjID)
	{
		// Example: type 3, host 42, object 5 give 1000000*(500+3)+42 = 503000042, and the decoders
		// below recover 3, 42 and 5. Host IDs must stay below 1000000 and types below 100 to
		// decode back.
		return m_iNetHostMAX*(lObjID*m_iNetHostTypeMAX + (int)eNetHostTYPE) + lNetHostID;
	}

	public static TM_NetOBJType ToNetHostTYPE(long lNetObjID)
	{
		return (TM_NetOBJType)((lNetObjID/m_iNetHostMAX)%m_iNetHostTypeMAX);
	}

	public static int ToNetHostID(long lNetObjID)
	{
		return (int)(lNetObjID%m_iNetHostMAX);
	}

	public static int ToObjID(long lNetObjID)
	{
		return (int)(lNetObjID/(m_iNetHostTypeMAX*m_iNetHostMAX));
	}

	public static int GetUnitBaseID(TM_UnitType eTYPE)
	{
		// Example: a type value of 2 gives 30000.
		return ((int)eTYPE+1)*m_iUnitTypeMAX;
	}
}
