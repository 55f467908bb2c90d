using UnityEngine.UI;

namespace UnityEngine
{
	public static class ScrollRect_Ex
	{
		/// <summary>
		/// Scrolls vertically so that target sits in the middle of the view, as far as the content
		/// allows; content that fits the view is left as it is.
		/// </summary>
		public static void ScrollToCentering( this ScrollRect own, GameObject target )
		{
			var viewport = own.viewport != null ? own.viewport : (RectTransform)own.transform;
			float contentTop    = Top( own.content );
			float contentHeight = contentTop - Bottom( own.content );
			float viewHeight    = Top( viewport ) - Bottom( viewport );
			float scrollable    = contentHeight - viewHeight;
			if ( scrollable <= 0f )
			{
				return;
			}

			var targetRect = (RectTransform)target.transform;
			float targetCenter = ( Top( targetRect ) + Bottom( targetRect ) ) * 0.5f;
			// Distance from the content top to the view top once the target is centred.
			float offset = contentTop - targetCenter - viewHeight * 0.5f;
			own.verticalNormalizedPosition = 1f - Mathf.Clamp01( offset / scrollable );
		}

		private static float Top( RectTransform rect )
		{
			var corners = new Vector3[ 4 ];
			rect.GetWorldCorners( corners );
			return corners[ 1 ].y;
		}

		private static float Bottom( RectTransform rect )
		{
			var corners = new Vector3[ 4 ];
			rect.GetWorldCorners( corners );
			return corners[ 0 ].y;
		}
	}
}
