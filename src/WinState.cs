/*
 * Match outcomes None, Win, Lose and Draw are numbered 0 to 3 in that order.
 */
using UnityEngine;


public enum WinState { None, Win, Lose, Draw }
