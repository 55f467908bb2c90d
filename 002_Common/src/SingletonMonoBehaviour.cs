using UnityEngine;

/// <summary>
/// Base of the managers that live once in the scenes. Ins returns the live instance: the one
/// found in the scenes, or a new one on its own GameObject when none exists.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _ins;

	public static T Ins
	{
		get
		{
			if ( _ins == null )
			{
				_ins = FindObjectOfType<T>();
				if ( _ins == null )
				{
					_ins = new GameObject( typeof( T ).Name ).AddComponent<T>();
				}
			}
			return _ins;
		}
	}

	/// <summary>
	/// True while an instance is alive; unlike Ins it never makes one.
	/// </summary>
	public static bool HasInstance
	{
		get
		{
			if ( _ins == null )
			{
				_ins = FindObjectOfType<T>();
			}
			return _ins != null;
		}
	}
}
