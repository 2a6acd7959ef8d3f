/*
 * Draws a stretched, rotated light streak between a swipe's start point and its latest point once
 * the swipe is long and fast enough, and fades the streak out otherwise. Callers use StartSwipe,
 * then ContinueSwipe for each new point, then StopSwipe, which reports whether a ninja swipe
 * qualified. Each frame, LateUpdate checks the thresholds, centres the image on the midpoint,
 * rotates it along the swipe, and scales its width.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Trigger.View
{
    /* A class to display blades of light in a fake sword effect. */
    [RequireComponent(typeof(Image))]
    public class SwipeView : MonoBehaviour
    {

        /// <summary>
        /// A swipe must cover at least 480 units within 0.2 s of StartSwipe; after 0.2 s it can no
        /// longer qualify, so the streak fades.
        /// </summary>
        private const float SwipeDistanceThreshold = 480;
        private const float SwipeDurationThreshold = 0.2f;
        private const float SwipeSpriteWidth = 192;
        private const float SwipeSpriteFadeTime = 0.2f;

        private Image _image;
        private bool _swiping;
        private Vector2 _startPos;
        private Vector2 _endPos;
        private float _startTime;
        private bool _ninja;
        private bool _hit;

        protected void Awake()
        {
            _image = GetComponent<Image>();
        }

        public void Hide()
        {
            _swiping = false;
            GetComponent<Image>().enabled = false;
        }

        public bool Swiping
        {
            get
            {
                return _swiping;
            }
        }

        public void StartSwipe(Vector2 pos, bool ninja)
        {
            // Start a swipe.
            _swiping = true;
            _startPos = pos;
            _startTime = Time.time;
            _ninja = ninja;
            // Cleared on each start, so StopSwipe reports only the current swipe.
            _hit = false;
        }

        public void ContinueSwipe(Vector2 pos)
        {
            _endPos = pos;
        }

        public bool StopSwipe()
        {
            _swiping = false;
            return _hit;
        }
        
        protected void LateUpdate()
        {
            bool fade = true;
            if (_swiping)
            {
                float distance = Vector2.Distance(_startPos, _endPos);
                float time = Time.time - _startTime;
                if (distance >= SwipeDistanceThreshold && time <= SwipeDurationThreshold)
                {
                    _image.enabled = true;
                    _image.color = _ninja ? Color.white : Color.red;
                    // Skips fading this frame; the color reset above restores full alpha while the
                    // swipe still qualifies.
                    fade = false;

                    if (_ninja)
                    {
                        _hit = true;
                    }
                    RectTransform rt = GetComponent<RectTransform>();
                    rt.anchoredPosition = (_startPos + _endPos) / 2;
                    // The angle of the swipe direction aligns the sprite's x axis with the stroke.
                    Vector2 angle = (_endPos - _startPos).normalized;
                    float angleDeg = Mathf.Atan2(angle.y, angle.x) * Mathf.Rad2Deg;
                    rt.localRotation = Quaternion.AngleAxis(angleDeg, Vector3.forward);
                    // Example: a 960-unit swipe gives a scale of 5, stretching the 192-wide sprite
                    // to span it.
                    float width = distance / SwipeSpriteWidth;
                    rt.localScale = new Vector3(width, 1, 1);
                }
            }

            if (_image.enabled && fade)
            {
                Color color = _image.color;
                // Alpha drops by 1 every 0.2 s, so a fully opaque streak disappears in 0.2 s.
                color.a -= Time.deltaTime / SwipeSpriteFadeTime;
                if (color.a <= 0)
                {
                    // The image is disabled instead of storing a negative alpha; the next
                    // qualifying frame sets its color again.
                    _image.enabled = false;
                }
                else
                {
                    _image.color = color;
                }
            }
        }
    }

}
