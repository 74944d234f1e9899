/*
 * Turns pointer, touch and keyboard-modifier input into free camera movement for a screenshot
 * mode. DetachCamera unparents the camera and copies its rotation into CameraRotation. Rotate and
 * Roll then change that rotation by multiplying in new turns before UpdateRotation writes it back,
 * while Translate and Zoom move the position directly. OnDrag picks one action per event from the
 * held modifiers and the touch count, and ReattachCamera returns the camera to its stored parent.
 * All movement scales with SensitivityScale.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TSGUI;

public sealed class ScreenshotModeInput : UnityEngine.UI.Graphic, IBeginDragHandler, IDragHandler, IScrollHandler, IPointerClickHandler {

    public MainCamera MainCamera;

    /// Rotation sensitivity in degrees
    public const float RotationSensitivity = 20f / 144f;

    public const float DragSensitivity = 1f / 54f;

    public const float ZoomSensitivity = 0.9f;
    
    public ModifierButton RotateModifierButton;

    public ModifierButton RollModifierButton;

    private Vector2 BeginDragPosition;

    private Vector2 LastRotationDragPosition;

    private float LastRollInput;

    private int PreviousTouchCount;

    private Transform PreviousCameraAttachment;

    private Quaternion CameraRotation;

    private bool WasTrackPieceCullingEnabled;

    public bool KeepTransformOnReattach;

    public float SensitivityScale = 1.0f;

    /// <summary>
    /// Returning true with an empty mesh gives an invisible graphic that takes pointer hits across
    /// its rect, so drags and scrolls reach this handler.
    /// </summary>
    override public bool Raycast(Vector2 sp, Camera eventCamera) { return true; }

    protected override void OnPopulateMesh(VertexHelper vh) {
        vh.Clear();
    }

    public void DetachCamera() {
        // The guard keeps repeated calls from overwriting the stored parent once the camera is
        // already detached.
        if(PreviousCameraAttachment != null) {
            return;
        }

        PreviousCameraAttachment = MainCamera.transform.parent;

        MainCamera.transform.SetParent(null, true);
        CameraRotation = MainCamera.transform.rotation;
    }

    public void ReattachCamera() {
        if(PreviousCameraAttachment != null) {
            // With KeepTransformOnReattach set, the camera stays where the user moved it.
            // Otherwise it snaps to its parent's origin and orientation.
            if(KeepTransformOnReattach) {
                MainCamera.transform.SetParent(PreviousCameraAttachment, true);
            } else {
                MainCamera.transform.SetParent(PreviousCameraAttachment, false);

                MainCamera.transform.localPosition = Vector3.zero;
                MainCamera.transform.localRotation = Quaternion.identity;
            }

            PreviousCameraAttachment = null;
        }
    }

    /// <summary>
    /// Parents the camera back with a zero local pose to recover the original viewpoint, then
    /// detaches again keeping that world pose. The stored parent stays set, so ReattachCamera still
    /// works afterwards.
    /// </summary>
    public void ResetCamera() {
        MainCamera.transform.SetParent(PreviousCameraAttachment, false);

        MainCamera.transform.localPosition = Vector3.zero;
        MainCamera.transform.localRotation = Quaternion.identity;

        MainCamera.transform.SetParent(null, true);
        CameraRotation = MainCamera.transform.rotation;
    }

    public void OnPointerClick(PointerEventData EventData) {
        if(EventData.dragging) {
            return;
        }
    }

    public void OnBeginDrag(PointerEventData EventData) {
        BeginDragPosition = EventData.position;
        LastRotationDragPosition = EventData.position;
        LastRollInput = ComputeRollInput(EventData.position);
    }

    public float ComputeRollInput(Vector2 ScreenPosition) {
        float FromScreenCenterLength;
        return ComputeRollInput(ScreenPosition, out FromScreenCenterLength);
    }

    /// <summary>
    /// Returns the angle in degrees, from -180 to 180, of the position around the screen centre,
    /// with 0 pointing right and 90 pointing up. For example, on a 1920×1080 screen, (960, 1080)
    /// lies 540 pixels above centre and gives 90.
    /// </summary>
    public float ComputeRollInput(Vector2 ScreenPosition, out float FromScreenCenterLength) {
        var FromScreenCenter = ScreenPosition - new Vector2(Screen.width, Screen.height) * 0.5f;
        FromScreenCenterLength = FromScreenCenter.magnitude;
        FromScreenCenter.Normalize();
        return Mathf.Atan2(FromScreenCenter.y, FromScreenCenter.x) * Mathf.Rad2Deg;
    }

    public void OnDrag(PointerEventData EventData) {
        var RotationDelta = EventData.position - LastRotationDragPosition;
        var TranslationDelta = EventData.position - BeginDragPosition;
        float FromScreenCenter;
        float CurrentRollInput = ComputeRollInput(EventData.position, out FromScreenCenter);

        if(RotateModifierButton.Held || Input.GetKey(KeyCode.LeftShift)) {
            Rotate(RotationDelta);
        } else if(RollModifierButton.Held || Input.GetKey(KeyCode.LeftControl)) {
            // Near the centre a small move swings the angle a lot, so roll is skipped within a
            // tenth of the screen height.
            if(FromScreenCenter > Screen.height * 0.1f) {
                Roll(CurrentRollInput - LastRollInput);
            }
        } else if(Input.touchCount == 2) {
            // PINCH ZOOM
            var Touch1 = Input.GetTouch(1);
            var touchDistance = Vector3.Distance(Touch1.position, Input.GetTouch(0).position);
            // The previous distance rebuilds each finger's earlier position from its delta. The
            // change is divided by pixel height so zoom speed does not depend on resolution;
            // spreading the fingers gives a positive value and moves the camera forward.
            var prevTouchDistance = Vector3.Distance(Touch1.position - Input.GetTouch(1).deltaPosition, Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition);
            var touchDelta = (touchDistance - prevTouchDistance) / MainCamera.Camera.pixelHeight;
            Zoom(touchDelta * 10);
        } else if(Input.touchCount < 2 && PreviousTouchCount == Input.touchCount) {
            Translate(TranslationDelta);
        }

        LastRollInput = CurrentRollInput;
        // Both anchors move to the current position on every event, so rotation and translation
        // use only the movement since the previous drag event.
        BeginDragPosition = EventData.position;
        LastRotationDragPosition = EventData.position;
        PreviousTouchCount = Input.touchCount;
    }

    public void OnScroll(PointerEventData EventData) {

        // Each wheel step zooms by at least one whole unit: a delta of 0.3 becomes 1, and -2.4
        // becomes -3.
        Zoom(Mathf.Sign(EventData.scrollDelta.y) * Mathf.CeilToInt(Mathf.Abs(EventData.scrollDelta.y)));

    }

    public void Zoom(float delta) {
        MainCamera.transform.position += MainCamera.transform.forward * delta * ZoomSensitivity * SensitivityScale;
    }

    public void Roll(float Delta) {
        // Wraps the difference of two atan2 angles into -180..180. Going from 170 to -170 gives
        // -340, which becomes 20, a small turn instead of nearly a full circle.
        if(Delta < -180f) {
            Delta += 360f;
        } else if(Delta > 180f) {
            Delta -= 360f;
        }

        var CameraTransform = MainCamera.transform;
        CameraRotation = Quaternion.AngleAxis(-Delta, CameraTransform.forward) * CameraRotation;
        UpdateRotation();
    }

    public void Translate(Vector2 TranslationInput) {
        var CameraTransform = MainCamera.transform;
        Vector3 CameraUp = CameraTransform.up;
        Vector3 CameraRight = CameraTransform.right;
        // Moves against the drag so the scene follows the finger; for example, 54 pixels at a
        // scale of 1 moves one world unit.
        CameraTransform.Translate((TranslationInput.x * -CameraRight + TranslationInput.y * -CameraUp) * DragSensitivity * SensitivityScale, Space.World);
    }

    public void Rotate(Vector2 RotationInput) {
        var CameraTransform = MainCamera.transform;
        Vector3 CameraUp = CameraTransform.up;
        Vector3 CameraRight = CameraTransform.right;
        // Horizontal movement yaws about the camera's up axis and vertical movement pitches about
        // its right axis, both axes read before either change.
        CameraRotation = Quaternion.AngleAxis(-RotationInput.x * RotationSensitivity, CameraUp) * CameraRotation;
        CameraRotation = Quaternion.AngleAxis(RotationInput.y * RotationSensitivity, CameraRight) * CameraRotation;

        UpdateRotation();
    }

    public void UpdateRotation() {
        MainCamera.transform.rotation = CameraRotation;
    }

}
