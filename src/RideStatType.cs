/*
 * Three ride stats: Acceleration is 0, Speed is 1 and Strength is 2, in that order.
 */
using UnityEngine;

public enum RideStatType {Acceleration, Speed, Strength}
