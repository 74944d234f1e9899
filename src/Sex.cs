/*
 * Sexes with lowercase labels; Female is 0 here, while SexSpecificType puts Male at 0.
 */
using UnityEngine;

public enum Sex 
{
    [Identifier("female")] Female,
    [Identifier("male")] Male,
    [Identifier("unknown")] Unknown
}
