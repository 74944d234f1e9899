/*
 * Facebook is 0 and None is 1, so the default value is Facebook, not None.
 */
using UnityEngine;


public enum TSSocialNetwork
{
    Facebook,
    None
}
