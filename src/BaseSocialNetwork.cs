/*
 * Abstract base for one social network: it stores which network it stands for, and subclasses
 * supply the player's id, name and picture, Login with a callback that receives this instance and
 * a string, Logout, and optional per-frame and focus hooks.
 */
using System;
using UnityEngine;

public abstract class BaseSocialNetwork
{
    public readonly TSSocialNetwork socialNetwork;

    public abstract string PlayerIdentifier { get; protected set; }
    public abstract string PlayerRealName { get; protected set; }
    public abstract Texture2D PlayerPicture { get; protected set; }

    public BaseSocialNetwork(TSSocialNetwork network)
    {
        socialNetwork = network;
    }

    public virtual void LoadingUpdate() { }

    public virtual void Update() { }

    public virtual void OnApplicationFocus(bool isFocused) { }
   
    public abstract void Login(Action<BaseSocialNetwork, string> loginCallback);

    public abstract void Logout();
}
