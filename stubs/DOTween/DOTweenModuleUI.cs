// Stand-in for DOTween's UI module DG.Tweening.DOTweenModuleUI (the library is not here): the tweens of uGUI values
// the game calls (CanvasGroup, Image, RectTransform, Slider).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => TweenValues.To(target, () => target.alpha, x => target.alpha = x, endValue, duration);

        public static Tweener DOFade(this Image target, float endValue, float duration)
            => TweenValues.ToAlpha(target, () => target.color, x => target.color = x, endValue, duration);

        public static Tweener DOColor(this Image target, Color endValue, float duration)
            => TweenValues.To(target, () => target.color, x => target.color = x, endValue, duration);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => TweenValues.To(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration, snapping);

        /// <summary>
        /// DOTween's DOSizeDelta and DOValue take an optional snapping flag as well; these stubs
        /// take none, so their values are never rounded.
        /// </summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
            => TweenValues.To(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);

        public static Tweener DOValue(this Slider target, float endValue, float duration)
            => TweenValues.To(target, () => target.value, x => target.value = x, endValue, duration);
    }
}
