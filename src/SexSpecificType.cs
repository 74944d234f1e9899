/*
 * Male is 0, Female 1 and Both 2, the reverse order from Sex, so numeric casts between them swap.
 */
using UnityEngine;

public enum SexSpecificType
{
    [Identifier("Male")] Male,
    [Identifier("Female")] Female,
    [Identifier("Both")] Both
}
