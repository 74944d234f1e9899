/*
 * Run states, with Playing at 0 and so the default value.
 */
using UnityEngine;


public enum GameState 
{ 
    Playing,
    Paused,
    Finished
}
