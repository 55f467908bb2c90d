// Stand-in for DOTween's sprite module DG.Tweening.DOTweenModuleSprite (the library is not here): the tweens of a
// SpriteRenderer's colour the game calls.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
            => TweenValues.ToAlpha(target, () => target.color, x => target.color = x, endValue, duration);

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
            => TweenValues.To(target, () => target.color, x => target.color = x, endValue, duration);
    }
}
