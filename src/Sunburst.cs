/*
 * UI graphic that draws a filled ellipse as a triangle fan. One centre vertex is followed by
 * resolution+1 rim vertices, the last repeating the first at angle 2π. With the default 16, that
 * gives 18 vertices and 16 triangles of 22.5° each. The radii are half the rect's sizeDelta on
 * each axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sunburst : MaskableGraphic
{
    [SerializeField]
    private int resolution = 16;
    private Vector2 cachedZeroVector2;
    private Vector3 cachedZeroVector3;
    
    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        // Returns true for every point, so no hit is filtered out by shape.
        return true;
    }

    protected override void Awake()
    {
        base.Awake();
        cachedZeroVector2 = Vector2.zero;
        cachedZeroVector3 = Vector3.zero;
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
        vh.AddVert(cachedZeroVector3, color, cachedZeroVector2);
        
        for (int i = 0; i < resolution + 1; i++)
        {
            // Rim vertex i sits at fraction i/resolution of a full turn, and that fraction is also
            // its UV y; the centre UV is (0,0).
            float placement = (float)i / resolution;
            float angle = placement * Mathf.PI * 2;
            vh.AddVert(new Vector3(Mathf.Cos(angle) * rectTransform.sizeDelta.x, Mathf.Sin(angle) * rectTransform.sizeDelta.y) * 0.5f, color, new Vector2(1, placement));
        }

        for (int i = 0; i < resolution; i++)
        {
            // Each triangle joins the centre with two neighbouring rim vertices: 0,1,2 then 0,2,3
            // and so on.
            vh.AddTriangle(0, i + 1, i + 2);
        }
    }
}
