/*
 * Platform targets are numbered implicitly, with Android at 0 as the default.
 */
using UnityEngine;


public enum OperatingType
{
    Android,
    IOS,
    ZalriDor,
    STANDALONE,
    Beta
}
