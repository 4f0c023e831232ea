// Stand-in for DOTween's DOTweenAnimation component: moves its transform's local position from where it starts to
// endValueV3 after delay over duration (forward), back again (backwards), or puts it back (rewind).
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only a local-position move here; DOTween's component also animates other properties, chosen
    /// by its animation type.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float delay;
        public float duration = 1;
        public Vector3 endValueV3;

        bool hasStart;
        Vector3 startValue;
        float progress;     // 0 = start, 1 = endValueV3
        Tweener tween;

        void Awake() => CaptureStart();

        void CaptureStart()
        {
            if (hasStart) return;
            hasStart = true;
            startValue = transform.localPosition;
        }

        void Apply(float p)
        {
            progress = p;
            transform.localPosition = startValue + (endValueV3 - startValue) * p;
        }

        void PlayTo(float end, float wait)
        {
            CaptureStart();
            DOKill();
            float from = progress;
            var time = duration * System.Math.Abs(end - from);
            tween = DOTween.Make<Tweener>(this, time, null, p => Apply(from + (end - from) * p), wait);
        }

        public void DOPlayForward() => PlayTo(1, progress <= 0 ? delay : 0);
        public void DOPlayBackwards() => PlayTo(0, 0);

        public void DORewind()
        {
            CaptureStart();
            DOKill();
            Apply(0);
        }

        public void DORestart()
        {
            DORewind();
            DOPlayForward();
        }

        public void DOKill()
        {
            if (tween != null) tween.Kill();
            tween = null;
        }
    }
}
