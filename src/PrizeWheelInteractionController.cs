/*
 * Turns a round, invisible UI area into a drag-to-spin prize wheel that eases to a stop over a
 * preset slice. ResetWheel loads each slice's icon and amount for a wheel id, stores the winning
 * index and reopens input. OnDrag turns the wheel by the pointer's angular step. OnEndDrag turns
 * the last step into a launch speed and starts Spin. Spin decelerates the wheel onto the winning
 * slice with tick sounds, plays that slice's effect and then sets IsDoneSpinning, which callers
 * poll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TSGUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Pairs a wheel id with the slice index it should land on; the view controller dequeues these from
/// RewardManager.
/// </summary>
public struct PrizeOption { 
	public string PrizeWheelIdentifier;
	public int RewardedIndex;
	public PrizeOption (string param, int prizeIndex) { 
		this.PrizeWheelIdentifier = param;
		this.RewardedIndex = prizeIndex;
	}
}

public class PrizeWheelInteractionController : Graphic, IBeginDragHandler, IDragHandler, IEndDragHandler {
	[SerializeField] private TSGUI.TSEffectsGroup[] Pieces;
	[SerializeField] private Text[] pieceRewardTextValues;
	[SerializeField] private Image[] pieceRewardImageValues;
	[SerializeField] private RectTransform Wheel;

	/// <summary>
	/// Slice index the next spin lands on, expected 0 to 7, since Spin maps it onto eight 45-degree
	/// slices and indexes Pieces with it.
	/// </summary>
	[HideInInspector] public int DesiredResult;
	[SerializeField] private string TickSoundEffect;
	[SerializeField] private string PrizeSoundEffect;

	[SerializeField] private List<TSGUI.TSEffectsGroup> starEffects = new List<TSGUI.TSEffectsGroup>();

	/// <summary>
	/// Floor on the launch speed in degrees per second, so a slow or still release still spins.
	/// </summary>
	[SerializeField] private float MinimumSpeed = 360;
	/// <summary>
	/// Per-second decay base of the spin speed; it must be above 1, because Spin divides by its
	/// logarithm.
	/// </summary>
	[SerializeField] private float SlowDown = 2;

	bool isInteractable = false;

	private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
	private PlayerData PlayerData { get { return GameController.PlayerData; } }

	/// <summary>
	/// Rotation from the latest drag event in degrees, kept for OnEndDrag to estimate the release
	/// speed.
	/// </summary>
	float angle;
	float speed;

	[HideInInspector] public bool IsDoneSpinning { get; private set; }

	/// <summary>
	/// Floored modulo: the result takes the sign of b, so fmod(-30, 360) is 330, where the %
	/// operator gives -30.
	/// </summary>
	public float fmod(float a, float b) {
		return a - b * Mathf.Floor(a / b);
	}

	/// <summary>
	/// Stops the effects of the first eight pieces, so Pieces must hold at least eight, then
	/// reloads slice contents, zeroes the rotation and reopens input.
	/// </summary>
	public void ResetWheel(string prizeWheelIdentifier, int winningIndex) {
		for (int i = 0; i < 8; i++) {
			Pieces[i].ResetTweensManual();
		}
        this.UpdatePrizeWheelData(prizeWheelIdentifier, winningIndex);
        


        Wheel.rotation = Quaternion.Euler(0, 0, 0);
        raycastTarget = true;
        isInteractable = true;
        IsDoneSpinning = false;
	}

    /// <summary>
    /// Option i fills slice i, so the option count must not exceed the image and text arrays. Gold
    /// shows the reward's gold amount; other types show the option's raw amount.
    /// </summary>
    private void UpdatePrizeWheelData(string prizeWheelIdentifier, int winningIndex) { 
        DataPrizeWheel dataWheel = DataSheet.PrizeWheel.GetById(prizeWheelIdentifier);
        for (int i = 0; i < dataWheel.options.Count; i++) {
            PrizeWheelOptionData dataOption = dataWheel.options[i];

            DataReward dataReward = new DataReward(dataOption);
            string primaryPrizeType = dataReward.GetSingleRewardType();
            string otherPrize = dataReward.HasOtherPrize() ? dataReward.otherPrizes.ToString() : primaryPrizeType;
            pieceRewardImageValues[i].sprite = RewardManager.GetSprite(SpriteSize.Small, primaryPrizeType, otherPrize);

            if (primaryPrizeType == "gold") { 
                pieceRewardTextValues[i].text = dataReward.goldAmount.ToString();   
            } else { 
                pieceRewardTextValues[i].text = dataOption.amount.ToString();
            }
        }
        DesiredResult = winningIndex;
    }

	/// <summary>
	/// Accepts a hit only within half the width of the local origin, so the rect's square corners
	/// don't start drags.
	/// </summary>
	public override bool Raycast(Vector2 sp, Camera eventCamera) {
		bool isValid = rectTransform.InverseTransformPoint(sp).magnitude < rectTransform.sizeDelta.x / 2;
		return base.Raycast(sp, eventCamera) ? isValid : false;
	}

	/// <summary>
	/// Emits no geometry: the Graphic exists only to receive raycasts and drag events.
	/// </summary>
	protected override void OnPopulateMesh(VertexHelper vh){
		vh.Clear();
	}

	public void OnBeginDrag(PointerEventData eventData){
	}

	public void OnDrag(PointerEventData eventData){
		if (!isInteractable){
			return;
		}

		// Current and previous pointer positions become unit vectors from the wheel centre; the z
		// of their cross product is the sine of the turn between them, so asin gives a signed
		// angle in degrees.
		Vector3 newVector = rectTransform.InverseTransformPoint(eventData.position).normalized;
		Vector3 oldVector = rectTransform.InverseTransformPoint(eventData.position - eventData.delta).normalized;
		angle = (Mathf.Asin(Vector3.Cross(oldVector, newVector).z) * Mathf.Rad2Deg);
		Wheel.Rotate(0, 0, angle);
	}

	public void OnEndDrag(PointerEventData eventData){
		if (!isInteractable){
			return;
		}

		// Only the last drag event's angle is used. Mathf.Sign returns 1 for zero, so a release
		// with no motion spins at +MinimumSpeed.
		speed = angle / Time.unscaledDeltaTime;
		speed = Mathf.Sign(speed) * Mathf.Max(Mathf.Abs(speed), MinimumSpeed);
		StartCoroutine(Spin());
	}

	public IEnumerator Spin(){
		raycastTarget = false;
		isInteractable = false;

		SetStarEffects(true);

		// Current angle wrapped to -180..180; for example, a z of 350 gives fmod(530, 360) - 180 =
		// -10.
		float startPosition = fmod(Wheel.rotation.eulerAngles.z + 180, 360) - 180;

		// Maps a slice to the angle that brings it under the pointer, with up to 0.4 slice of
		// jitter: index 0 gives (4 - 3.5) * 45 = 22.5, and index 5 gives (1 - 3.5) * 45 = -112.5.
		float shiftedResult = (DesiredResult + 4) % 8 - 3.5f;
		float targetPosition = (shiftedResult + UnityEngine.Random.Range(-.4f, .4f)) * 45;

		float offset = targetPosition - startPosition;
		offset -= Mathf.Round(offset / 360) * 360;

		float direction = Mathf.Sign(speed);
		// With speed decaying as speed * SlowDown^-t, the wheel would travel speed / ln(SlowDown)
		// in total. That distance is snapped to whole turns plus offset so the stop lands on the
		// target. For example, speed 720, SlowDown 2 and target 22.5 from 0 give 1038.8, snapped
		// to 3 * 360 + 22.5 = 1102.5.
		float totalSpin = speed / Mathf.Log(SlowDown);
		float endPosition = startPosition + totalSpin;

		totalSpin = Mathf.Round((endPosition - offset) / 360) * 360 + offset;
		// Snapping can flip the sign of a short spin; whole turns are added until it matches the
		// launch direction, which keeps correctedSlowDown above 1.
		while (Mathf.Sign(totalSpin) != direction)
		{
			totalSpin += direction * 360;
		}

		// Decay base chosen so that speed / ln(base) equals the snapped distance; in the example,
		// exp(720 / 1102.5) ≈ 1.92.
		float correctedSlowDown = Mathf.Exp(speed / totalSpin);

		float timeStamp = Time.unscaledTime;
		float spin = 0;

		int oldTick = 0;

		// spin only approaches totalSpin asymptotically, so the loop stops within 3 degrees of it.
		while (Mathf.Abs(spin - totalSpin) > 3){
			float time = Time.unscaledTime - timeStamp;
			spin = -speed * (Mathf.Pow(correctedSlowDown, -time) - 1) / Mathf.Log(correctedSlowDown);
			Wheel.rotation = Quaternion.Euler(0, 0, startPosition + spin);

			// Changes each time the angle crosses a multiple of 45 degrees, a slice boundary;
			// because oldTick starts at 0, the first frame can tick too.
			int newTick = Mathf.RoundToInt((startPosition + spin) / 45 + .5f);
			if (newTick != oldTick){
				AudioController.Play(TickSoundEffect);
				oldTick = newTick;
			}
			yield return null;
		}
        AudioController.Play(PrizeSoundEffect);
        this.SetStarEffects(false);
        // IsDoneSpinning is set only after the winning piece starts its effect.
        Pieces[DesiredResult].Play(true);
		
		IsDoneSpinning = true;
	}

    private void SetStarEffects(bool isOn) {
        if (isOn) {
            for (int i = 0; i < starEffects.Count; i++) {
                starEffects[i].Play(true);
            }    
        } else { 
            for (int i = 0; i < starEffects.Count; i++) {
                starEffects[i].ResetTweensManual();
            }         
        }
    }
}
