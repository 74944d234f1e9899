/*
 * Reads keys each time a property is read. Menu and power-up count only on the frame the key goes
 * down, while rotate and move stay true as long as the key is held.
 */
using UnityEngine;

public class UphillRushActionSet
{
    public bool MenuPressed { get { return Input.GetKeyDown(KeyCode.Escape); } }
    public bool ActivatePowerupPressed { get { return Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Joystick1Button0); } }
    public bool RotateLeftPress { get { return Input.GetKey(KeyCode.LeftArrow); } }
    public bool RotateRightPress { get { return Input.GetKey(KeyCode.RightArrow); } }
    public bool MoveForwardPressed { get { return Input.GetKey(KeyCode.UpArrow); } }
    public bool MoveBackwardPressed { get { return Input.GetKey(KeyCode.DownArrow); } }
}
