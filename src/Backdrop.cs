/*
 * Before the attached camera renders, stretches the assigned texture across the whole screen in
 * pixel coordinates so it sits behind the scene; without a texture it draws nothing.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]

public class Backdrop : MonoBehaviour {

    [SerializeField]
    private Texture Texture = null;

    void OnPreRender () {
        if ( !Texture )
            return;

        GL.PushMatrix ();
		GL.LoadPixelMatrix (0, Screen.width, Screen.height, 0);
		Graphics.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), Texture);
	    GL.PopMatrix ();
    
    }
}
