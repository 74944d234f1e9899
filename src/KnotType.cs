using UnityEngine;

/// <summary>
///  Knot type markers used for controlling the transformation of a knot into a mesh.
/// </summary>
public enum KnotType {
	/// <summary>
	/// None is the default value, so a knot left unset makes no mesh.
	/// </summary>
	None,			// disabled
	Open,			// visual, but does not close
	Closed,			// visual and closes circuit
	Invisible		// non-visual, but will close a circuit
}
