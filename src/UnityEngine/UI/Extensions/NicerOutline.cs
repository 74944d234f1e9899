/*
 * Outline effect for UI graphics that draws eight tinted copies of the mesh behind it, offset by
 * effectDistance in the four diagonal and four straight directions. ModifyMesh reads the vertex
 * stream, runs ApplyShadow eight times in a chain and writes the result back. For best-fit Text it
 * scales the distance by the font size actually used. The property setters mark the graphic's
 * vertices dirty so the mesh is rebuilt.
 */
using System.Collections.Generic;


namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Effects/Extensions/Nicer Outline")]
    public sealed class NicerOutline : BaseMeshEffect
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        [SerializeField]
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        [SerializeField]
        private bool m_UseGraphicAlpha = true;

        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); } }

        public Vector2 effectDistance
        {
            get { return m_EffectDistance; }
            // Clamps each axis to -600..600, so (900, -5) becomes (600, -5). It skips the rebuild
            // when the clamped value equals the stored one.
            set
            {
                if (value.x > 600)
                    value.x = 600;
                if (value.x < -600)
                    value.x = -600;
                if (value.y > 600)
                    value.y = 600;
                if (value.y < -600)
                    value.y = -600;

                if (m_EffectDistance == value)
                    return;
                m_EffectDistance = value;
                if (graphic != null)
                    graphic.SetVerticesDirty();
            }
        }

        public bool useGraphicAlpha { get { return m_UseGraphicAlpha; } set { m_UseGraphicAlpha = value; if (graphic != null) graphic.SetVerticesDirty(); } }

        /// <summary>
        /// For each vertex in start..end, appends an untouched copy to the end of the list, then
        /// rewrites the vertex in place with the offset and the effect color. The shadow stays at
        /// the earlier index and the original moves after it, so the original is drawn later, on
        /// top.
        /// </summary>
        void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            // Reserving twice the current count lets the loop append up to that many copies
            // without the list regrowing.
            var neededCpacity = verts.Count * 2;
            if (verts.Capacity < neededCpacity)
                verts.Capacity = neededCpacity;

            for (int i = start; i < end; ++i)
            {
                var v = verts[i];
                verts.Add(v);

                Vector3 v2 = v.position;
                v2.x += x;
                v2.y += y;
                v.position = v2;
                var newColor = color;
                // Multiplies the effect alpha by the vertex's own alpha, for example 128*128/255 =
                // 64.
                if (m_UseGraphicAlpha)
                    newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
                v.color = newColor;
                verts[i] = v;
            }
        }

        void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            var neededCapacity = verts.Count * 2;
            if (verts.Capacity < neededCapacity)
                verts.Capacity = neededCapacity;

            ApplyShadowZeroAlloc(verts, color, start, end, x, y);
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;

            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);

            var text = GetComponent<Text>();
            var scale = 1f;
            if (text && text.resizeTextForBestFit)
                scale = (float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);

            // Each pass works on the block of originals appended by the previous pass. With N
            // vertices, pass one turns 0..N-1 into shadows and appends the originals at N..2N-1,
            // and pass two works on those. After eight passes there are 9N vertices, and the last
            // N are the unshifted graphic.
            var start = 0;
            var end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * scale, effectDistance.y * scale);
            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * scale, -effectDistance.y * scale);
            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * scale, effectDistance.y * scale);
            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * scale, -effectDistance.y * scale);
            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * scale, 0);
            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * scale, 0);
            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, 0, effectDistance.y * scale);
            start = end;
            end = verts.Count;
            ApplyShadow(verts, effectColor, start, verts.Count, 0, -effectDistance.y * scale);

            // GetUIVertexStream gives a triangle list, so after clearing, the list is written back
            // with AddUIVertexTriangleStream.
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
