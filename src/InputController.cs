using UnityEngine;

/// <summary>
/// Merges the action set, the on-screen menu flags and optional tilt into Movement and Rotation.
/// The menu fields are set by on-screen buttons.
/// </summary>
public class InputController : Singleton<InputController>
{
    public float Movement
    {
        get { return movementValue; }
    }

    public float Rotation
    {
        get { return rotationValue; }
    }

    public bool DidPressPowerup
    {
        get { return didPressPowerup; }
    }

    public bool DidPressMenu
    {
        get { return isMenuPressed; }
    }

    /// <summary>
    /// On-screen button flags stay set until something clears them, so a held button keeps acting
    /// on every update.
    /// </summary>
    [HideInInspector] public bool menuMoveBackward;
    [HideInInspector] public bool menuMoveForward;
    [HideInInspector] public bool menuRotateLeft;
    [HideInInspector] public bool menuRotateRight;
    [HideInInspector] public bool menuPowerupUsed;
    [HideInInspector] public bool menuPowerupUsedTutorial;
    [HideInInspector] public bool menuPressedMenu;


    private UphillRushActionSet actionSet;

    private float rotationValue;
    private float movementValue;
    private bool didPressPowerup;
    private bool isMenuPressed;
    private bool controlsEnabled;
    private bool isTiltEnabled;

    private float previousTiltValue;

    void Awake()
    {
        actionSet = new UphillRushActionSet();
    }

    /// <summary>
    /// While paused, input is also polled every frame. Otherwise only FixedUpdate polls, so values
    /// change once per physics step.
    /// </summary>
    void Update()
    {
        if (GameController.IsPaused)
        {
            UpdateInput();
        }
    }

    void FixedUpdate()
    {
        UpdateInput();
    }

    /// <summary>
    /// Called to figure how much the player should turn from the tilt of the phone, recalculated on every input update.
    /// This function picks up the value of the accelerometer and transforms it to a turn value.
    /// </summary>
    /// <returns>Float value of rotation based on tilt</returns>
    private float CalculateTiltRotation()
    {
        // Get the sideways axis value of the accelerometer
        float val = Input.acceleration.x;

        // When the tilt moves past the 0.8 threshold the previous value is kept
        if (val > 0.8f && previousTiltValue < 0.8f)
        {
            return previousTiltValue;
        }
        else if (val < -0.8f && previousTiltValue > -0.8f)
        {
            return previousTiltValue;
        }

        // Add modifier so that the range for being able to turn the player is wider
        previousTiltValue = val;
        // Doubling widens the usable range: a tilt of 0.5 already gives 1.0, the same as a full
        // button press.
        float mod = 2f;
        val *= mod;

        return val;
    }

    internal void ResetInput()
    {
        movementValue = 0;
        rotationValue = 0;
        didPressPowerup = false;
        // At tutorial step 14 the on-screen powerup flag survives this reset. It stays set until
        // ResetMenuInput(true) or a reset at another step.
        if (Tutorial.Step != 14)
        {
            menuPowerupUsed = false;
        }
    }

    internal void ResetMenuInput(bool shouldResetButtons = false)
    {
        isMenuPressed = false;
        menuPressedMenu = false;

        // Only a full reset releases held on-screen buttons. The default clears just the menu
        // press.
        if (shouldResetButtons)
        {
            menuMoveBackward = false;
            menuMoveForward = false;
            menuRotateLeft = false;
            menuRotateRight = false;
            menuPowerupUsed = false;
            menuPowerupUsedTutorial = false;
        }
    }

    private void UpdateInput()
    {
        // With controls off, the outputs stay zero but raw input is still read, so tutorial hints
        // 3 to 5 hide once the player tries that control.
        if (!controlsEnabled)
        {
            ResetInput();
            isMenuPressed = actionSet.MenuPressed || menuPressedMenu;

            float moveDir = GetMovementValue();
            float rotDir = GetRotationValue();

            //Try removing steps player already completes

            if (Tutorial.Step == 3 && moveDir != 0.0f)
            {
                if (Singleton<Tutorial>.Instance.IsShowing("step_3"))
                {
                    Singleton<Tutorial>.Instance.HideStep("step_3");
                }
            }

            if (Tutorial.Step == 4 && rotDir != 0.0f)
            {
                if (Singleton<Tutorial>.Instance.IsShowing("step_4"))
                {
                    Singleton<Tutorial>.Instance.HideStep("step_4");
                }
            }

            // Steps 4 and 5 both hide on any rotation input, tilt included.
            if (Tutorial.Step == 5 && rotDir != 0.0f)
            {
                if (Singleton<Tutorial>.Instance.IsShowing("step_5"))
                {
                    Singleton<Tutorial>.Instance.HideStep("step_5");
                }
            }

            return;
        }

        movementValue = GetMovementValue();
        rotationValue = GetRotationValue();
        
        // menuPowerupUsed is not cleared here, so it keeps reporting a press until ResetInput runs
        // at a step other than 14.
        didPressPowerup = actionSet.ActivatePowerupPressed || menuPowerupUsed;
        isMenuPressed = actionSet.MenuPressed || menuPressedMenu;
    }

    /**
     * Fetch movement value from input and menu buttons
     */
    private float GetMovementValue()
    {
        // Holding both directions cancels to 0, so the result is -1, 0 or 1.
        float val = 0.0f;

        if (menuMoveBackward || actionSet.MoveBackwardPressed)
        {
            val -= 1;
        }
        if (menuMoveForward || actionSet.MoveForwardPressed)
        {
            val += 1;
        }

        return val;
    }

    /**
     * Fetch rotation value from input and menu buttons
     */
    private float GetRotationValue()
    {
        float val;

        if (isTiltEnabled)
        {
            val = CalculateTiltRotation();
        }
        else
        {
            val = 0.0f;
        }

        // Buttons add to the tilt value without clamping: a tilt of 0.6 becomes 1.2, and pressing
        // right makes it 2.2.
        if (menuRotateLeft || actionSet.RotateLeftPress)
        {
            val -= 1;
        }
        if (menuRotateRight || actionSet.RotateRightPress)
        {
            val += 1;
        }

        return val;
    }

    /// <summary>
    /// Enables or disables the control inputs
    /// </summary>
    /// <param name="enabled">If true the control inputs are enabled, if false the controls are disabled.</param>
    internal void SetControls(bool enabled)
    {
        controlsEnabled = enabled;
    }

    /// <summary>
    /// Activates tilt input
    /// </summary>
    internal void SetTilt(bool tiltInputEnabled)
    {
        isTiltEnabled = tiltInputEnabled;
    }
}
