/*
 * Play phases None, In, Bounce and Out are numbered 0 to 3 in that order.
 */
using UnityEngine;


public enum PlayState 
{ 
    None,
    In,
    Bounce,
    Out
}
