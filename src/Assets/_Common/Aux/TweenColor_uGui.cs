//Tweens the color of the object's uGUI Graphic from rwFrom to rwTo.
using UnityEngine;
using UnityEngine.UI;

namespace CommonCode
{
	/// <summary>
	/// Sets the color of this object's Graphic to Color.Lerp of _from and _to at the factor that
	/// Tween passes to sample (Lerp clamps it to 0..1). copyTo copies both colours after the base
	/// settings and needs a TweenColor_uGui target.
	/// </summary>
	public class TweenColor_uGui : Tween
	{
		[SerializeField]
		Color _from = Color.white;

		[SerializeField]
		Color _to = Color.white;

		public Color rwFrom
		{
			get { return _from; }
			set { _from = value; }
		}

		public Color rwTo
		{
			get { return _to; }
			set { _to = value; }
		}

		protected override void sample(float factor)
		{
			GetComponent<Graphic>().color = Color.Lerp(_from, _to, factor);
		}

		public override void copyTo(Tween tween)
		{
			base.copyTo(tween);
			TweenColor_uGui colorTween = (TweenColor_uGui)tween;
			colorTween._from = _from;
			colorTween._to = _to;
		}
	}
}
