//Base of the component tweens: after replay() it waits its delay, runs its duration, then fires _onEnd.
using UnityEngine;
using UnityEngine.Events;

namespace CommonCode
{
	public class Tween : MonoBehaviour
	{
		[SerializeField]
		protected float _duration = 0.3f;

		[SerializeField]
		protected float _delay = 0f;

		public UnityEvent _onEnd = new UnityEvent();

		float _time;
		bool _playing;

		public void setDelay(float delay)
		{
			_delay = delay;
		}

		public void replay()
		{
			enabled = true;
			_time = 0f;
			_playing = true;
			// Sampling 0 at once puts the target in its start state during the delay.
			sample(0f);
		}

		public virtual void copyTo(Tween tween)
		{
			tween._duration = _duration;
			tween._delay = _delay;
		}

		protected virtual void sample(float factor)
		{
		}

		protected void Update()
		{
			if (!_playing) return;
			_time += Time.deltaTime;
			if (_time < _delay) return;
			// E.g. delay 0.1 and duration 0.3 give factor 0.5 at _time 0.25.
			float factor = Mathf.Clamp01((_time - _delay) / _duration);
			sample(factor);
			if (factor < 1f) return;
			// _playing is cleared before _onEnd, so a handler may call replay to start again.
			_playing = false;
			_onEnd.Invoke();
		}
	}
}
