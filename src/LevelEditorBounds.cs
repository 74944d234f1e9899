/*
 * Builds a flat frame mesh around the editor's playable rectangle once the data sheet has loaded,
 * with the frame extending width units outward on every side.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class LevelEditorBounds : SingleSceneSingleton<LevelEditorBounds>
{
  public Rect Bounds { get; private set; }

  [SerializeField]
  private MeshFilter meshFilter;

  [SerializeField]
  private float width = 2;

  protected override void Awake()
  {
    SetInstance(this);

    if (meshFilter == null)
    {
      meshFilter = GetComponent<MeshFilter>();
    }
  }

  private IEnumerator Start()
  {
    while (GameController.DataSheet == null)
    {
      yield return null;
    }

    Bounds = Constants.C_LEVELEDITOR_BOUNDS;
    UpdateMesh();
  }

  private void UpdateMesh()
  {
    if (meshFilter.sharedMesh == null)
    {
      meshFilter.sharedMesh = new Mesh();
    }

    Mesh newMesh = meshFilter.sharedMesh;

    // Indices 0 to 3 are the inner corners and 4 to 7 the outer ones, clockwise from top left;
    // with xMin 0 and width 2, the outer left edge sits at -2.
    Vector3[] vertices = new Vector3[]
    {
      new Vector3(Bounds.xMin, Bounds.yMax, 0),
      new Vector3(Bounds.xMax, Bounds.yMax, 0),
      new Vector3(Bounds.xMax, Bounds.yMin, 0),
      new Vector3(Bounds.xMin, Bounds.yMin, 0),
      new Vector3(Bounds.xMin - width, Bounds.yMax + width, 0),
      new Vector3(Bounds.xMax + width, Bounds.yMax + width, 0),
      new Vector3(Bounds.xMax + width, Bounds.yMin - width, 0),
      new Vector3(Bounds.xMin - width, Bounds.yMin - width, 0)
    };

    Vector2[] uv = new Vector2[8];

    for (int i = 0; i < 8; i++)
    {
      // Planar mapping from x and y, so the texture repeats every 4 world units.
      uv[i] = vertices[i] * 0.25f;
    }

    // Two triangles per side join inner and outer corners, leaving the inner rectangle open.
    int[] triangles = new int[]
    {
      0, 4, 1, 1, 4, 5, //top
		  1, 5, 2, 2, 5, 6, //right
		  2, 6, 3, 3, 6, 7, //bottom
		  3, 7, 0, 0, 7, 4  //left
	  };

    newMesh.vertices = vertices;
    newMesh.uv = uv;
    newMesh.triangles = triangles;
    newMesh.RecalculateBounds();

    meshFilter.sharedMesh = newMesh;
  }
}
