/*
 * Two identifier kinds: Character is 0 and so the default, and Ride is 1.
 */
using UnityEngine;

public enum IdentifierType {Character, Ride}
