/*
 * Fades a CanvasGroup's alpha up or down with coroutines and tracks which fade is running, so each
 * new request is ignored, reverses the running fade, or starts a fresh one. Only one fade
 * coroutine is held in currentCoroutine, and it is stopped before a reversal starts.
 * FadeOutAndDisable starts a fade-out and then blocks all later fade requests until Enable is
 * called.
 */
using UnityEngine;
using System.Collections;

namespace Trigger
{
	[RequireComponent(typeof(CanvasGroup))]    
    public class TooltipView : MonoBehaviour
    {		

		/// <summary>
		/// Seconds for a full fade; alpha moves by deltaTime / FadeTime per frame, so at 0.5 it
		/// changes by 2 per second.
		/// </summary>
		public float FadeTime = 0.5f;

		private enum FadingState {IN, OUT, OFF};
		/// <summary>
		/// OFF means no fade is running, not that the view is hidden; both fade coroutines reset it
		/// to OFF when they end.
		/// </summary>
		private FadingState _state = FadingState.OFF;
		
		/// <summary>
		/// While true, both Trigger methods return without doing anything.
		/// </summary>
		private bool _disabled = false;
		
		IEnumerator currentCoroutine;

		public CanvasGroup CanvasGroup 
		{
			get
			{
				if (_canvasGroup == null)
				{
					// Lazily cached; RequireComponent ensures a CanvasGroup exists on this object.
					this._canvasGroup = GetComponent<CanvasGroup>();
				}
				return this._canvasGroup;
			}
			set
			{
				this._canvasGroup = value;
			}
		}

		private CanvasGroup _canvasGroup;

        public void Enable()
        {
            _disabled = false;
        }
		
		public void FadeOutAndDisable()
		{
			TriggerFadeOut();
			// Set after triggering, because TriggerFadeOut itself returns early once disabled.
			_disabled = true;
		}

		private IEnumerator FadeOut()
		{
            _state = FadingState.OUT;
            while (CanvasGroup.alpha > 0)
			{
				CanvasGroup.alpha -= (1 / FadeTime) * Time.deltaTime;
				yield return null;
			}
            _state = FadingState.OFF;			
		}

        private IEnumerator FadeIn()
        {
            _state = FadingState.IN;
            while (CanvasGroup.alpha < 1)
            {
                CanvasGroup.alpha += (1 / FadeTime) * Time.deltaTime;
                yield return null;
            }
            _state = FadingState.OFF;
        }

		public void TriggerFadeIn()
		{
			if (_disabled) 
			{
				return;
			}
			
			switch (_state)
			{
			case FadingState.IN:
				break;
				
			case FadingState.OUT:
				// Reverses from the current alpha, so the fade-in covers only the remaining
				// distance, taking that fraction of FadeTime.
				StopCoroutine(currentCoroutine);
				currentCoroutine = FadeIn();
				StartCoroutine(currentCoroutine);
				break;
				
			case FadingState.OFF:
				currentCoroutine = FadeIn();
				StartCoroutine(currentCoroutine);
				break;
			}
		}

        public void OnDisable()
        {}

        public void OnEnable()
        {
            // Unity stops coroutines when the object is deactivated; restarting the same
            // enumerator resumes the interrupted fade from where it stopped.
            if (currentCoroutine != null)
            {
                StartCoroutine(currentCoroutine);
            }
        }

        public void TriggerFadeOut()
        {
            if (_disabled)
            {
                return;
            }

            switch (_state)
            {
                case FadingState.OUT:
                    break;

                case FadingState.IN:
                    StopCoroutine(currentCoroutine);
                    currentCoroutine = FadeOut();
                    StartCoroutine(currentCoroutine);
                    break;

                case FadingState.OFF:
                    currentCoroutine = FadeOut();
                    StartCoroutine(currentCoroutine);
                    break;
            }
        }
	

    }
    
}
