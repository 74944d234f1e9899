/*
 * Turns shader property names, layer names and animator parameter names into ints once, in static
 * readonly fields, so other code uses the ints instead of looking up strings each time.
 */
using UnityEngine;

/// <summary>
/// This script contains all of the required properties and hashes for Uphill Rush.
/// </summary>

public class UphillRushHash
{
    //SHADER PROPERTIES
    public static readonly int SHADER_UNIVERSALFLAME = Shader.PropertyToID("_UniversalFlame");
    /// <summary>
    /// PropertyToID returns the same int for the same name for the whole session.
    /// </summary>
    public static readonly int SHADER_REALTIME = Shader.PropertyToID("_RealTime");
    public static readonly int SHADER_PROBE_TEXTURE = Shader.PropertyToID("_PROBE_TEXTURE");
    public static readonly int SHADER_GLOBAL_COLOR = Shader.PropertyToID("_GLOBAL_COLOR");
    public static readonly int SHADER_GHOST_FADE = Shader.PropertyToID("_GhostFade");

    //MATERIAL PROPERTIES
    public static readonly int MATERIAL_TINTCOLOR = Shader.PropertyToID("_TintColor");
    //LAYERS
    public static readonly int LAYER_TRACK = LayerMask.NameToLayer("Track");
    /// <summary>
    /// NameToLayer returns -1 for a name that is not defined as a layer in the project.
    /// </summary>
    public static readonly int LAYER_OBSTACLE = LayerMask.NameToLayer("Obstacle");
    public static readonly int LAYER_DESTRUCTIBLE = LayerMask.NameToLayer("Destructible");
    public static readonly int LAYER_CHARACTER = LayerMask.NameToLayer("Character");
    public static readonly int LAYER_RIDE = LayerMask.NameToLayer("Ride");
    public static readonly int LAYER_UI = LayerMask.NameToLayer("UI");
    //TAGS
    public static readonly string TAG_IGNORE_FORCES = "IgnoreForces";
    //ANIMATIONS
    public static readonly int ANIMATION_BLINK = Animator.StringToHash("Blink");
    /// <summary>
    /// StringToHash gives the same int the Animator uses for that parameter or state name.
    /// </summary>
    public static readonly int ANIMATION_ANIMATION = Animator.StringToHash("Animation");
}
