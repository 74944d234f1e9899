// Stand-in for the tween library (DG.Tweening): the shortcut tweens on engine objects (DOMove, DOScale, DORotate, DOAnchorPos, DOFade, DOColor...) and DOVirtual.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>
	/// Each shortcut tweens a property of its component, which becomes the tween's target (so
	/// DOKill and DOTween.Kill on the component find it). snapping rounds the values to integers.
	/// </summary>
	public static class ShortcutExtensions
	{
		internal static Tweener Shortcut(object target, Tweener tween)
		{
			tween.target = target;
			return tween;
		}

		internal static Vector3 Snap(Vector3 v, bool snapping)
		{
			return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
		}

		internal static float Snap(float f, bool snapping)
		{
			return snapping ? Mathf.Round(f) : f;
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Shortcut(target, DOTween.To(() => target.position, v => target.position = Snap(v, snapping), endValue, duration));
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Shortcut(target, DOTween.To(() => target.position.x, x =>
			{
				Vector3 p = target.position;
				p.x = Snap(x, snapping);
				target.position = p;
			}, endValue, duration));
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Shortcut(target, DOTween.To(() => target.position.y, y =>
			{
				Vector3 p = target.position;
				p.y = Snap(y, snapping);
				target.position = p;
			}, endValue, duration));
		}

		public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Shortcut(target, DOTween.To(() => target.position.z, z =>
			{
				Vector3 p = target.position;
				p.z = Snap(z, snapping);
				target.position = p;
			}, endValue, duration));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Shortcut(target, DOTween.To(() => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration));
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Shortcut(target, DOTween.To(() => target.localPosition.x, x =>
			{
				Vector3 p = target.localPosition;
				p.x = Snap(x, snapping);
				target.localPosition = p;
			}, endValue, duration));
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Shortcut(target, DOTween.To(() => target.localPosition.y, y =>
			{
				Vector3 p = target.localPosition;
				p.y = Snap(y, snapping);
				target.localPosition = p;
			}, endValue, duration));
		}

		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Shortcut(target, DOTween.To(() => target.localPosition.z, z =>
			{
				Vector3 p = target.localPosition;
				p.z = Snap(z, snapping);
				target.localPosition = p;
			}, endValue, duration));
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Shortcut(target, DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration));
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return Shortcut(target, DOTween.To(() => target.localScale.x, x =>
			{
				Vector3 s = target.localScale;
				s.x = x;
				target.localScale = s;
			}, endValue, duration));
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return Shortcut(target, DOTween.To(() => target.localScale.y, y =>
			{
				Vector3 s = target.localScale;
				s.y = y;
				target.localScale = s;
			}, endValue, duration));
		}

		public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
		{
			return Shortcut(target, DOTween.To(() => target.localScale.z, z =>
			{
				Vector3 s = target.localScale;
				s.z = z;
				target.localScale = s;
			}, endValue, duration));
		}

		/// <summary>
		/// Fast: the shortest way to the end rotation; FastBeyond360: the euler angles move
		/// (more than 360 degrees turn fully); WorldAxisAdd / LocalAxisAdd: the angles are added to
		/// the start rotation around the world / local axes.
		/// </summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Shortcut(target, Rotation(() => target.rotation, q => target.rotation = q, endValue, duration, mode));
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Shortcut(target, Rotation(() => target.localRotation, q => target.localRotation = q, endValue, duration, mode));
		}

		public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return Shortcut(target, new ValueTweener<Quaternion>(() => target.rotation, q => target.rotation = q, endValue, duration, ValueOps.Quaternion));
		}

		public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return Shortcut(target, new ValueTweener<Quaternion>(() => target.localRotation, q => target.localRotation = q, endValue, duration, ValueOps.Quaternion));
		}

		private static Tweener Rotation(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
		{
			if (mode == RotateMode.Fast)
			{
				return new ValueTweener<Quaternion>(getter, setter, Quaternion.Euler(endValue), duration, ValueOps.Quaternion);
			}
			if (mode == RotateMode.FastBeyond360)
			{
				return DOTween.To(() => getter().eulerAngles, v => setter(Quaternion.Euler(v)), endValue, duration);
			}
			Quaternion start = Quaternion.identity;
			bool world = mode == RotateMode.WorldAxisAdd;
			return DOTween.To(() =>
			{
				start = getter();
				return Vector3.zero;
			}, v => setter(world ? Quaternion.Euler(v) * start : start * Quaternion.Euler(v)), endValue, duration);
		}

		/// <summary>
		/// Kills the tweens whose target is this component; returns how many.
		/// </summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static int DOComplete(this Component target)
		{
			return DOTween.Complete(target);
		}

		public static int DOPause(this Component target)
		{
			return DOTween.Pause(target);
		}

		public static int DOPlay(this Component target)
		{
			return DOTween.Play(target);
		}
	}

	/// <summary>
	/// Shortcuts on the UI: rect positions and sizes, graphic colors, canvas group alpha.
	/// </summary>
	public static class DOTweenModuleUI
	{
		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return ShortcutExtensions.Shortcut(target, DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration));
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return ShortcutExtensions.Shortcut(target, DOTween.To(() => target.anchoredPosition.x, x =>
			{
				Vector2 p = target.anchoredPosition;
				p.x = ShortcutExtensions.Snap(x, snapping);
				target.anchoredPosition = p;
			}, endValue, duration));
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return ShortcutExtensions.Shortcut(target, DOTween.To(() => target.anchoredPosition.y, y =>
			{
				Vector2 p = target.anchoredPosition;
				p.y = ShortcutExtensions.Snap(y, snapping);
				target.anchoredPosition = p;
			}, endValue, duration));
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return ShortcutExtensions.Shortcut(target, DOTween.To(() => target.sizeDelta, v => target.sizeDelta = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration));
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return ShortcutExtensions.Shortcut(target, DOTween.To(() => target.color, c => target.color = c, endValue, duration));
		}

		public static Tweener DOFade(this Graphic target, float endValue, float duration)
		{
			return ShortcutExtensions.Shortcut(target, DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration));
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return ShortcutExtensions.Shortcut(target, DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration));
		}

		/// <summary>
		/// The end value is clamped to 0..1.
		/// </summary>
		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return ShortcutExtensions.Shortcut(target, DOTween.To(() => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration));
		}
	}

	public static class DOVirtual
	{
		/// <summary>
		/// Calls callback after delay seconds (of unscaled time when ignoreTimeScale).
		/// </summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			return DOTween.Sequence().AppendInterval(delay).OnStepComplete(callback).SetUpdate(UpdateType.Normal, ignoreTimeScale);
		}

		/// <summary>
		/// Tweens a virtual float from from to to, reporting each value to onVirtualUpdate.
		/// </summary>
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			float value = from;
			return DOTween.To(() => value, v =>
			{
				value = v;
				onVirtualUpdate(v);
			}, to, duration);
		}
	}
}
