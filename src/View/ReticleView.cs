/*
 * Shows a reticle image that, while shooting, fades in, tints white on a hit or red on a miss, and
 * springs toward a target anchored position; otherwise it fades out. Bind updates this state, and
 * LateUpdate integrates a damped spring separately on each axis, keeping velocity between frames.
 */
using UnityEngine;
using UnityEngine.UI;
using Trigger.Utils;

namespace Trigger.View
{
    [RequireComponent(typeof(Image))]
    public class ReticleView : MonoBehaviour
    {
        
        private bool _shoot;
        private Vector2 _target;
        private Vector2 _velocity;

        public void Hide()
        {
          _shoot = false;
          _target = Vector2.zero;
          _velocity = Vector2.zero;
          // Zero duration hides the image immediately.
          GetComponent<Image>().CrossFadeAlpha(0, 0, false);
        }
        
        public void Bind(bool shoot, bool hit, Vector2 target) 
        {
            _shoot = shoot;
            if (_shoot)
            {
                GetComponent<Image>().CrossFadeColor(
                  hit ? Color.white : Color.red, 0.1f, false, false);
            }
            // The target changes only while shooting; otherwise the last target is kept.
            if (_shoot)
            {
                _target = target;
            }
        }

        protected void LateUpdate()
        {
            if (_shoot)
            {
              // Fade in and move toward the point.
              GetComponent<Image>().CrossFadeAlpha(1, 0.1f, false);
              RectTransform r = GetComponent<RectTransform>();
              Vector2 position = r.anchoredPosition;
              // Spring stiffness; with b = 2·√1080 ≈ 65.7, the damping is critical.
              const float k = 1080;
              float b = 2 * Mathf.Sqrt(k);  // Critical damping.
              // _velocity persists across frames, so the motion stays smooth when the target
              // jumps.
              RungeKutta4.Integrate(ref position.x, ref _velocity.x, Time.deltaTime, (float x, float vx) => -k * (x - _target.x) - b * vx);
              RungeKutta4.Integrate(ref position.y, ref _velocity.y, Time.deltaTime, (float y, float vy) => -k * (y - _target.y) - b * vy);
              r.anchoredPosition = position;
            }
            else
            {
              // Fade out.
              GetComponent<Image>().CrossFadeAlpha(0, 0.2f, false);
            }
        }

    }
}
