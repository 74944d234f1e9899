#if UNITY_EDITOR
using UnityEditor;
#endif
using System.Collections.Generic;
using UnityEngine;

using ExtensionMethods;

[RequireComponent(typeof(MeshRenderer), typeof(MeshCollider), typeof(MeshFilter))]
[ExecuteInEditMode]
public class TrackPiece : Piece
{
    public static float ColliderResolution = 4.0f;
    public static List<TrackPiece> Pieces = new List<TrackPiece>();

    public Topology.Curve3D Curve;
    public TrackSegmentSet SegmentSet;
    public bool StickyOverride;
    public bool rebuildOnEnable;

    public static bool EditMode = false;

    [Header("Type, Color, Visual Water Speed, Acceleration")]
    public int WorldIndex = 0;

    [System.NonSerialized] public int SegmentCount;
    [System.NonSerialized] public float MeshLength;

    [SerializeField]
    MeshFilter     meshFilter;
    [SerializeField]
    MeshCollider   meshCollider;
    [SerializeField]
    MeshRenderer   meshRenderer;
    Mesh filterMesh,
               colliderMesh;

    public static bool hasPieceSnapping = true;
    public static float SnapDistance = 2.5f;

    public bool shouldRebuild = true;


    [System.Serializable]
    public class WorldSpecificSettings
    {
        [HideInInspector]
        public string Name;
        public List<TrackSegmentKnot> Knots = new List<TrackSegmentKnot>();
    }
    public List<WorldSpecificSettings> WorldSettings = new List<WorldSpecificSettings>();

    List<TrackSegmentKnot> tempKnots = new List<TrackSegmentKnot>();

    public List<TrackSegmentKnot> Knots
    {
        get
        {
            int index = WorldIndex < WorldSettings.Count ? WorldIndex : WorldSettings.Count - 1;

            if (!WorldSettings.IsInRange(index))
            {
                Debug.LogErrorFormat(gameObject, "Please make sure the WorldSettings list is filled for trackpiece {0} , it tries to look for index {1}", name, index);
                return tempKnots;
            }

            return WorldSettings[index].Knots;
        }
    }


    public TrackSegmentKnot FirstSegmentKnot { get { return Knots[0]; } }
    public TrackSegmentKnot LastSegmentKnot  { get { return Knots[SegmentCount % Knots.Count]; } }

    [HideInInspector]
    public Vector3[] Nodes = new Vector3[2];
    [HideInInspector]
    public TrackPiece[] Neighbors = new TrackPiece[2];

    List<Fixture> fixtures = new List<Fixture>();

    public override void OnEnable()
    {
        base.OnEnable();
        Pieces.Add(this);

        if (rebuildOnEnable)
        {
            Rebuild();
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        Pieces.Remove(this);
    }

    public override void Rebuild()
    {
        if (!Curve || !SegmentSet || !shouldRebuild) return;

        //sets the nodes and segment count from scratch.
        Init();

        UpdateFilterMesh();
        UpdateColliderMesh();

        if (Application.isPlaying)
        {
            UpdateFixtures();
        }
    }

    public override void Disconnect()
    {
        for (int end = 0; end < 2; end++)
        {
            TrackPiece other = Neighbors[end];
            if (other != null)
            {
                other.Data.Neighbors[1 - end] = string.Empty;
                other.Neighbors[1 - end] = null;
                other.Rebuild();
                    this.Data.Neighbors[end] = string.Empty;
                this.Neighbors[end] = null;
            }
        }

        Rebuild();
    }

    public override void Snap()
    {
        Pieces.Sort((p1, p2) =>
        {
            Vector3 vec1 = GetSnapVector(p1, true);
            Vector3 vec2 = GetSnapVector(p2, true);
            return (int)(vec1.sqrMagnitude - vec2.sqrMagnitude);
        });
        TrackPiece p0l = null;
        for (int i = 0; i < Pieces.Count; i++)
        {
            if (Pieces[i].Neighbors[1] == null || Pieces[i].Neighbors[1] == this)
            {
                p0l = Pieces[i];
                break;
            }
        }

        Pieces.Sort((p1, p2) =>
        {
            Vector3 vec1 = GetSnapVector(p1, false);
            Vector3 vec2 = GetSnapVector(p2, false);
            return (int)(vec1.sqrMagnitude - vec2.sqrMagnitude);
        });
        TrackPiece p1r = null;
        for (int i = 0; i < Pieces.Count; i++)
        {
            if (Pieces[i].Neighbors[0] == null || Pieces[i].Neighbors[0] == this)
            {
                p1r = Pieces[i];
                break;
            }
        }

        Vector3 v0l = GetSnapVector(p0l, true),
                v1r = GetSnapVector(p1r, false);
        if (Constants.IS_EDITOR)
        {
            Debug.DrawRay(GetWorldNode(0), v0l);
            Debug.DrawRay(GetWorldNode(1), v1r);
        }

        if (Vector3.SqrMagnitude(v0l - v1r) < 0.01F)
        {
            if (v0l != Vector3.zero && v0l.sqrMagnitude < SnapDistance * SnapDistance)
            {
                SnapToPiece(p0l, true);
                SetNeighbor(p0l, true);
                SetNeighbor(p1r, false);
            }
            else
            {
                SetNeighbor(null, true);
                SetNeighbor(null, false);
            }
        }
        else if (v0l != Vector3.zero && v0l.sqrMagnitude < v1r.sqrMagnitude)
        {
            if (v0l.sqrMagnitude < SnapDistance * SnapDistance)
            {
                SnapToPiece(p0l, true);
                SetNeighbor(p0l, true);
                SetNeighbor(null, false);
            }
            else
            {
                SetNeighbor(null, true);
            }
        }
        else if (v1r != Vector3.zero && v1r.sqrMagnitude < SnapDistance * SnapDistance)
        {
            SnapToPiece(p1r, false);
            SetNeighbor(p1r, false);
            SetNeighbor(null, true);
        }
        else
        {
            SetNeighbor(null, false);
        }
    }

    void Awake()
    {
        if (meshFilter == null)
            meshFilter      = GetComponent<MeshFilter>();
        if (meshCollider == null)
            meshCollider    = GetComponent<MeshCollider>();
        if (meshRenderer == null)
            meshRenderer    = GetComponent<MeshRenderer>();
        Init();
    }

    void Init()
    {
        if (Curve == null || SegmentSet == null) return;

        if (transform.localScale.x < 0F)
        {
            Nodes[0] = Curve.EvaluateED(1.0F);
            Nodes[1] = Curve.EvaluateED(0.0F);
        }
        else
        {
            Nodes[0] = Curve.EvaluateED(0.0F);
            Nodes[1] = Curve.EvaluateED(1.0F);
        }

        SegmentCount = Mathf.Max(Mathf.RoundToInt((float)Curve.Length / SegmentSet.SegmentLength), 1);
        MeshLength = SegmentCount * SegmentSet.SegmentLength;
    }

    Matrix4x4 EvaluateUpFrame(double x)
    {
        if (x < 0 && Neighbors[0] != null)
        {
            if(!Neighbors[0].Curve)
            {
                Debug.LogError("Trackpiece has no Curve");
            }
            Matrix4x4 localToLocal = transform.worldToLocalMatrix * Neighbors[0].transform.localToWorldMatrix;
            return localToLocal * Neighbors[0].Curve.EvaluateUpFrameED(x / Neighbors[0].MeshLength + 1);
        }
        else if (x > MeshLength && Neighbors[1] != null)
        {
            if (!Neighbors[1].Curve)
            {
                Debug.LogError("Trackpiece has no Curve");
            }
            Matrix4x4 localToLocal = transform.worldToLocalMatrix * Neighbors[1].transform.localToWorldMatrix;
            return localToLocal * Neighbors[1].Curve.EvaluateUpFrameED((x - MeshLength) / Neighbors[1].MeshLength);
        }

        return Curve.EvaluateUpFrameED(x / MeshLength);
    }

    TrackSegmentKnot[] GetKnots()
    {
        int newLength = SegmentCount + 2;
        TrackSegmentKnot[] newKnots = new TrackSegmentKnot[newLength];
        for (int i = 0; i < newKnots.Length; ++i)
        {
            newKnots[i] = Knots[i % Knots.Count];
        }
        if (Neighbors[0] != null)
        {
            newKnots[0] = Neighbors[0].LastSegmentKnot;
        }
        else
        {
            newKnots[0] = FirstSegmentKnot.Copy();
            newKnots[0].Type = KnotType.None;
        }
        if (Neighbors[1] != null)
        {
            newKnots[newKnots.Length - 1] = Neighbors[1].FirstSegmentKnot;
        }
        else
        {
            newKnots[newKnots.Length - 1] = LastSegmentKnot.Copy();
            newKnots[newKnots.Length - 1].Type = KnotType.None;
        }

        return newKnots;
    }

    void UpdateFilterMesh()
    {
        if (filterMesh == null)
        {
            filterMesh = new Mesh();
            filterMesh.name = "Track Mesh";
        }

        TrackSegmentKnot[] knots = GetKnots();
        int segmentCount = knots.Length - (Neighbors[1] == null ? 1 : 2);

        Matrix4x4 offset = Matrix4x4.identity;

        int materialCount = SegmentSet.Materials.Length;
        List<CombineInstance> subCombines = new List<CombineInstance>();
        List<Material> subMaterials = new List<Material>();
        for (int i = 0; i < materialCount; i++)
        {
            List<CombineInstance> combines = new List<CombineInstance>();

            for (int j = 0; j < segmentCount; j++)
            {
                Mesh mesh = SegmentSet.GetSegment(knots[j].Type,
                                                      knots[j + 1].Type).GetMesh(i);
                if (mesh == null)
                {
                    continue;
                }

                offset.m03 = (j - 0.5f) * SegmentSet.SegmentLength;
                CombineInstance combine = new CombineInstance();
                {
                    combine.mesh = mesh;
                    combine.subMeshIndex = 0;
                    combine.transform = offset;
                }
                combines.Add(combine);
            }

            if (combines.Count == 0) continue;

            CombineInstance subMesh = new CombineInstance();
            subMesh.mesh = new Mesh();
            subMesh.mesh.CombineMeshes(combines.ToArray(), true, true);

            subMesh.subMeshIndex = 0;
            subCombines.Add(subMesh);
            subMaterials.Add(SegmentSet.Materials[i]);
        }

        if (subCombines.Count == 0)
        {
            meshFilter.sharedMesh = null;
            meshRenderer.sharedMaterials = new Material[0];
        }
        else
        {
            filterMesh.CombineMeshes(subCombines.ToArray(), false, false);

            Vector3[] vertices = filterMesh.vertices;
            Vector3[] normals = filterMesh.normals;
            Vector2[] uv2s = filterMesh.uv2;
            Color[] colors = new Color[filterMesh.vertexCount];
            Vector4[] tangents = filterMesh.tangents;
            for (int i = 0; i < filterMesh.vertexCount; i++)
            {
                Matrix4x4 upFrame = EvaluateUpFrame(vertices[i].x);

                float index = vertices[i].x / SegmentSet.SegmentLength + .5f;
                float fract = uv2s[i].x;
                int baseIndex = Mathf.Clamp(Mathf.RoundToInt(index - fract), 0, segmentCount - 1);

                colors[i] = knots[baseIndex].Color;
                uv2s[i].x = Mathf.Lerp(knots[baseIndex].Speed,
                                            knots[baseIndex + 1].Speed,
                                            fract);

                vertices[i].x = 0;
                vertices[i] = upFrame.MultiplyPoint3x4(vertices[i]);
                normals[i] = upFrame.MultiplyVector(normals[i]);
            }
            filterMesh.vertices = vertices;
            filterMesh.normals = normals;
            filterMesh.uv2 = uv2s;
            filterMesh.colors = colors;
            filterMesh.tangents = tangents;
            filterMesh.RecalculateBounds();

            meshFilter.sharedMesh = filterMesh;
            meshRenderer.sharedMaterials = subMaterials.ToArray();
        }
    }

    void UpdateColliderMesh()
    {
        if (colliderMesh == null)
        {
            colliderMesh = new Mesh();
            colliderMesh.name = "Collider Mesh";
        }

        TrackSegmentKnot[] knots = GetKnots();
        int segmentCount = 1;

        if (Neighbors != null && Neighbors.Length >= 2)
            segmentCount = knots.Length - (Neighbors[1] == null? 1 : 2);

        Matrix4x4 offset = Matrix4x4.identity;

        CombineInstance subMesh = new CombineInstance();
        List<CombineInstance> combines = new List<CombineInstance>();

        for (int i = 0; i < segmentCount; i++)
        {
            if (SegmentSet == null) break;

            Mesh mesh = SegmentSet.GetSegment(knots[i].Type,
                                                  knots[i + 1].Type).GetMesh(-1);

            if (mesh == null) continue;

            offset.m03 = (i - 0.5f) * SegmentSet.SegmentLength;
            CombineInstance combine = new CombineInstance();
            {
                combine.mesh = mesh;
                combine.subMeshIndex = 0;
                combine.transform = offset;
            }
            combines.Add(combine);
        }

        if (combines.Count == 0)
        {
            if (meshCollider != null)
                meshCollider.sharedMesh = null;
        }
        else
        {
            colliderMesh.CombineMeshes(combines.ToArray(), true, true);

            int vertexCount   = colliderMesh.vertexCount;
            Vector3[] verts   = colliderMesh.vertices;
            Vector3[] normals = colliderMesh.normals;
            Vector2[] uvs     = colliderMesh.uv;
            Vector2[] uv2s    = colliderMesh.uv2;
            Vector4[] tans    = new Vector4[vertexCount];
            Color[] colors    = colliderMesh.colors;
            for (int i = 0; i < vertexCount; i++)
            {
                Matrix4x4 upFrame = EvaluateUpFrame(verts[i].x);

                float index = 0;

                if(SegmentSet != null)
                {
                    index = verts[i].x / SegmentSet.SegmentLength + .5f;
                }

                float fract = uv2s[i].x;

                int baseIndex = Mathf.Clamp(Mathf.RoundToInt(index - fract), 0, segmentCount - 1);

                Vector2 uv = uvs[i];
                uvs[i].x = -verts[i].z;
                uvs[i].y = Mathf.Lerp(knots[baseIndex].Acceleration,
                                           knots[baseIndex + 1].Acceleration,
                                           fract);
                uv2s[i] = uv;
                if (StickyOverride) { uv2s[i].x = 1f; }

                verts[i].x = 0;
                verts[i] = upFrame.MultiplyPoint3x4(verts[i]);
                normals[i] = upFrame.MultiplyVector(normals[i]);
                if (colors[i].r > 0.5F)
                {
                    tans[i] = upFrame.Tangent();
                }
                else
                {
                    tans[i] = -upFrame.Tangent();
                }
            }

            colliderMesh.vertices = verts;
            colliderMesh.normals  = normals;
            colliderMesh.tangents = tans;
            colliderMesh.uv       = uvs;
            colliderMesh.uv2      = uv2s;
            colliderMesh.RecalculateBounds();

            meshCollider.sharedMesh = colliderMesh;
        }
    }

    void UpdateFixtures()
    {
        TrackSegmentKnot[] knots = GetKnots();
        int segmentCount = knots.Length - (Neighbors[1] == null ? 1 : 2);

        for (int i = 0; i < fixtures.Count; i++)
        {
            Fixture fixture = fixtures[i];
            if (fixture == null) continue;

            Destroy(fixture.gameObject);
        }
        fixtures.Clear();

        for (int i = 0; i < segmentCount; i++)
        {
            foreach (Fixture fixture in SegmentSet.GetSegment(knots[i].Type,
                                                                  knots[i + 1].Type).Fixtures)
            {
                if (fixture == null || !SingleSceneSingleton<LevelManager>.Exists) continue;

                bool canAdd = true;
                if (!SingleSceneSingleton<LevelManager>.Instance.IsLevelEditor)
                {
                    canAdd = !fixture.InEditorOnly;
                }

                if (!canAdd) continue;

                Fixture newFixture = Instantiate(fixture, transform, false);
                fixtures.Add(newFixture);

                Vector3 position = newFixture.transform.localPosition;
                {
                    position.x += (i - 0.5f) * SegmentSet.SegmentLength;
                    Matrix4x4 upFrame = EvaluateUpFrame(position.x);
                    position.x = 0;
                    newFixture.transform.localPosition = upFrame.MultiplyPoint3x4(position);
                    newFixture.transform.localRotation *= Quaternion.LookRotation(upFrame.Binormal(),
                                                                                  upFrame.Normal());
                }
            }
        }
    }

    Vector3 GetWorldNode(int index)
    {
        return transform.localToWorldMatrix.MultiplyPoint3x4(Nodes[index]);
    }

    Vector3 GetSnapVector(TrackPiece other, bool start)
    {
        if (other != null)
        {
            int idA = start ? 0 : 1,
                idB = start ? 1 : 0;
            Vector3 temp = other.GetWorldNode(idB) - GetWorldNode(idA);
            temp.z = 0F;
            return temp;
        }
        return Vector3.zero;
    }

    void SnapToPiece(TrackPiece other, bool start)
    {
        int idA = start ? 0 : 1,
            idB = start ? 1 : 0;

        transform.position = other.GetWorldNode(idB) -
                             transform.localToWorldMatrix.MultiplyVector(Nodes[idA]);
    }

    void SetNeighbor(TrackPiece other, bool start)
    {
        int idA = start ? 0 : 1,
            idB = start ? 1 : 0;

        TrackPiece old = Neighbors[idA];
        if (old != other)
        {
            if (old != null)
            {
                old.Neighbors[idB] = null;
                old.Data.Neighbors[idB] = string.Empty;
                old.Rebuild();
            }

            Neighbors[idA] = other;
            this.Data.Neighbors[idA] = other != null ? other.Data.ID : string.Empty;
            Rebuild();

            old = Neighbors[idA];
            if (old != null)
            {
                old.Neighbors[idB] = this;
                old.Data.Neighbors[idB] = this.Data.ID;
                old.Rebuild();
            }
        }
    }

    void OnValidate()
    {
        if(Knots.Count == 0)
        {
            Knots.Add(TrackSegmentKnot.Default);
        }

        for(int i = 0; i < WorldSettings.Count; i++)
        {
            var element = WorldSettings[i];
            element.Name = string.Format("World {0}", i + 1);
        }
    }
}
