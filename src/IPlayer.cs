/*
 * Defines what a player exposes: character container, physics body, spring dynamics, a menu flag
 * and a collision toggle.
 */
using UnityEngine;

public interface IPlayer
{
    Transform characterContainer { get; }
    Rigidbody Rigidbody { get; }
    SpringDynamics SpringDynamics { get; }
    bool IsMenuPlayer { get; }

    void SetCollisionBetweenCharacterAndRide(bool v);
}
