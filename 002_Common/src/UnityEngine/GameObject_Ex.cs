namespace UnityEngine
{
	public static class GameObject_Ex
	{
		/// <summary>
		/// The first descendant named name, searched depth first; null when there is none.
		/// </summary>
		public static GameObject FindChildObject( this GameObject own, string name )
		{
			foreach ( Transform child in own.transform )
			{
				if ( child.name == name )
				{
					return child.gameObject;
				}
				var found = child.gameObject.FindChildObject( name );
				if ( found != null )
				{
					return found;
				}
			}
			return null;
		}

		public static UI.Button GetButton( this GameObject own )
		{
			return own.GetComponent< UI.Button >();
		}

		public static CanvasGroup GetCanvasGroup( this GameObject own )
		{
			return own.GetComponent< CanvasGroup >();
		}
	}
}
