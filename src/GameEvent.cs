/*
 * Event keys are numbered implicitly from UPDATE at 0 to GemsChange at 4.
 */
using UnityEngine;


public enum GameEvent
{
    UPDATE,
    Time,
    GameStop,
    GameContinue,
    GemsChange,
    
    
}
