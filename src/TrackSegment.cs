/*
 * Holds one segment's collider mesh, its per-material render meshes and its fixtures. GetMesh with
 * -1 returns the collider mesh; any other value indexes SubMeshes.
 */
using UnityEngine;

[System.Serializable]
public class TrackSegment
{
    public Mesh    ColliderMesh;
    public Mesh[]  SubMeshes;
    public Fixture[] Fixtures;

    public Mesh GetMesh(int materialID = -1)
    {
        return materialID == -1 ? ColliderMesh : SubMeshes[materialID];
    }
}
