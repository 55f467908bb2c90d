using UnityEngine.UI;

namespace UnityEngine
{
	public static class Image_Ex
	{
		/// <summary>
		/// Changes only the alpha of the image colour.
		/// </summary>
		public static void SetAlpha( this Image own, float alpha )
		{
			var color = own.color;
			color.a = alpha;
			own.color = color;
		}
	}
}
