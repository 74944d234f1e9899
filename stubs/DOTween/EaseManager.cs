// Stand-in for the tween library (DG.Tweening): the easing curves (Ease) that map a tween's elapsed fraction to its progress.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuart,
		OutQuart,
		InOutQuart,
		InQuint,
		OutQuint,
		InOutQuint,
		InExpo,
		OutExpo,
		InOutExpo,
		InCirc,
		OutCirc,
		InOutCirc,
		InElastic,
		OutElastic,
		InOutElastic,
		InBack,
		OutBack,
		InOutBack,
		InBounce,
		OutBounce,
		InOutBounce
	}
}

namespace DG.Tweening.Core.Easing
{
	public static class EaseManager
	{
		private const float HalfPi = Mathf.PI * 0.5f;

		/// <summary>
		/// Progress (0 at the start, 1 at the end; Back and Elastic overshoot) after time of
		/// duration. Unset uses DOTween.defaultEaseType.
		/// </summary>
		public static float Evaluate(Ease easeType, float time, float duration, float overshootOrAmplitude, float period)
		{
			if (duration <= 0f)
			{
				return 1f;
			}
			float t = Mathf.Clamp01(time / duration);
			if (easeType == Ease.Unset)
			{
				easeType = DOTween.defaultEaseType == Ease.Unset ? Ease.OutQuad : DOTween.defaultEaseType;
			}
			switch (easeType)
			{
				case Ease.Linear:
					return t;
				case Ease.InSine:
					return 1f - Mathf.Cos(t * HalfPi);
				case Ease.OutSine:
					return Mathf.Sin(t * HalfPi);
				case Ease.InOutSine:
					return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
				case Ease.InQuad:
					return t * t;
				case Ease.OutQuad:
					return -t * (t - 2f);
				case Ease.InOutQuad:
					return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
				case Ease.InCubic:
					return t * t * t;
				case Ease.OutCubic:
					return Power(t - 1f, 3) + 1f;
				case Ease.InOutCubic:
					return t < 0.5f ? 4f * t * t * t : Power(2f * t - 2f, 3) * 0.5f + 1f;
				case Ease.InQuart:
					return Power(t, 4);
				case Ease.OutQuart:
					return 1f - Power(t - 1f, 4);
				case Ease.InOutQuart:
					return t < 0.5f ? 8f * Power(t, 4) : 1f - Power(-2f * t + 2f, 4) * 0.5f;
				case Ease.InQuint:
					return Power(t, 5);
				case Ease.OutQuint:
					return Power(t - 1f, 5) + 1f;
				case Ease.InOutQuint:
					return t < 0.5f ? 16f * Power(t, 5) : Power(2f * t - 2f, 5) * 0.5f + 1f;
				case Ease.InExpo:
					return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
				case Ease.OutExpo:
					return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
				case Ease.InOutExpo:
					if (t <= 0f || t >= 1f)
					{
						return t;
					}
					return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
				case Ease.InCirc:
					return 1f - Mathf.Sqrt(1f - t * t);
				case Ease.OutCirc:
					return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
				case Ease.InOutCirc:
					return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - Power(-2f * t + 2f, 2)) + 1f);
				case Ease.InElastic:
					return InElastic(t, overshootOrAmplitude, period);
				case Ease.OutElastic:
					return 1f - InElastic(1f - t, overshootOrAmplitude, period);
				case Ease.InOutElastic:
					return t < 0.5f ? 0.5f * InElastic(2f * t, overshootOrAmplitude, period) : 0.5f + 0.5f * (1f - InElastic(2f - 2f * t, overshootOrAmplitude, period));
				case Ease.InBack:
					return t * t * ((overshootOrAmplitude + 1f) * t - overshootOrAmplitude);
				case Ease.OutBack:
					t -= 1f;
					return t * t * ((overshootOrAmplitude + 1f) * t + overshootOrAmplitude) + 1f;
				case Ease.InOutBack:
					{
						float s = overshootOrAmplitude * 1.525f;
						if (t < 0.5f)
						{
							float u = 2f * t;
							return 0.5f * (u * u * ((s + 1f) * u - s));
						}
						float v = 2f * t - 2f;
						return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
					}
				case Ease.InBounce:
					return 1f - OutBounce(1f - t);
				case Ease.OutBounce:
					return OutBounce(t);
				case Ease.InOutBounce:
					return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
				default:
					return t;
			}
		}

		private static float Power(float value, int exponent)
		{
			float result = 1f;
			for (int i = 0; i < exponent; i++)
			{
				result *= value;
			}
			return result;
		}

		/// <summary>
		/// Elastic start: amplitude below 1 counts as 1; a period of 0 means 0.3.
		/// </summary>
		private static float InElastic(float t, float amplitude, float period)
		{
			if (t <= 0f || t >= 1f)
			{
				return t;
			}
			float p = period <= 0f ? 0.3f : period;
			float a = amplitude < 1f ? 1f : amplitude;
			float s = p / (2f * Mathf.PI) * (float)Math.Asin(1f / a);
			float u = t - 1f;
			return -(a * Mathf.Pow(2f, 10f * u) * Mathf.Sin((u - s) * (2f * Mathf.PI) / p));
		}

		private static float OutBounce(float t)
		{
			if (t < 1f / 2.75f)
			{
				return 7.5625f * t * t;
			}
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}
	}
}
