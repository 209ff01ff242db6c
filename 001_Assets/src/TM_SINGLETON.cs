using UnityEngine;

//! \brief MB singleton
//! \usage static_instance.a_inst
//! \see http://wiki.unity3d.com/index.php/Singleton
public class TM_SingletonOBJ<T> where T : TM_OBJBase
{
	/// <summary>
	/// Per holder, not static: each TM_SingletonOBJ keeps its own cached instance.
	/// </summary>
	private T m_vInstance = null;

	public T a_inst
	{
		get{
			if(m_vInstance == null)
			{
				// Search for existing instance.
				m_vInstance = Object.FindObjectOfType<T>();

				if(m_vInstance == null)
				{
					// Create new instance as last resort(최후의 수단)
					GameObject vOBJ = new GameObject(typeof(T).ToString());
					m_vInstance = vOBJ.AddComponent<T>();

					// Only a created instance survives scene loads; a found one keeps its own
					// lifetime.
					Object.DontDestroyOnLoad(vOBJ);
				}
			}
			
			return m_vInstance;
		}
	}

	public void Destroy()
	{
		if(m_vInstance != null)
		{
			// Removes the whole object, not just the component.
			Object.Destroy(m_vInstance.gameObject);
			Object.Destroy(m_vInstance);
			m_vInstance = null;
		}
	}
}
