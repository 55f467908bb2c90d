/*
 * Resizes one axis of a RectTransform's sizeDelta and keeps the other axis.
 */
namespace UnityEngine
{
	public static class RectTransform_Ex
	{
		public static void SetWidth( this RectTransform own, float width )
		{
			// With stretched anchors, sizeDelta is the size beyond the anchors' span.
			own.sizeDelta = new Vector2( width, own.sizeDelta.y );
		}

		public static void SetHeight( this RectTransform own, float height )
		{
			own.sizeDelta = new Vector2( own.sizeDelta.x, height );
		}
	}
}
