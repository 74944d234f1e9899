/*
 * Track fixture kinds are numbered implicitly from None at 0 to TrackEnd at 4.
 */
using UnityEngine;

public enum FixtureType {None, Support, Ornament, Pickup, TrackEnd}
