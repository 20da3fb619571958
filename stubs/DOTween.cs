// Stand-in for DOTween's audio shortcut, which compiles only inside a Unity project.
using System;
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public static class AudioTweens
    {
        /// <summary>
        /// Unlike DOTween, which returns the tween and eases it by its default curve, this returns
        /// nothing and fades linearly over a whole number of fixed frames.
        /// </summary>
        public static void DOFade(this AudioSource target, float endValue, float duration) =>
            Player.StartCoroutine(Fade(target, target.volume, endValue, (int)Math.Round(duration / Player.step)));

        static IEnumerator Fade(AudioSource target, float start, float endValue, int frames)
        {
            for (var i = 1; i <= frames; i++)
            {
                yield return null;
                target.volume = start + (endValue - start) * i / frames;
            }
        }
    }
}
