/*
 * A UI Graphic whose mesh is one quad of four default vertices, all at the origin, so it draws
 * nothing while its rect still takes part in raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class GraphicCast : Graphic
    {
        protected override void OnPopulateMesh(Mesh mesh)
        {
            base.OnPopulateMesh(mesh);
            using (VertexHelper vh = new VertexHelper())
            {
                vh.AddUIVertexQuad(new[] { UIVertex.simpleVert, UIVertex.simpleVert, UIVertex.simpleVert, UIVertex.simpleVert });
                vh.FillMesh(mesh);
            }
        }
    }
}
