/*
 * Tints a UI graphic with a vertical gradient. ModifyMesh pulls the vertex stream, ModifyVertices
 * finds the lowest and highest vertex y and blends each vertex from bottom to top colour by its
 * height, and the mesh is rebuilt from the recoloured triangle stream. It returns early while the
 * effect is inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class TextGradient : BaseMeshEffect
{
    [SerializeField]
    private Color32 topColor = Color.white;
    [SerializeField]
    private Color32 bottomColor = Color.black;


    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }

        var vertexList = new List<UIVertex>();
        vh.GetUIVertexStream(vertexList);

        ModifyVertices(vertexList);

        vh.Clear();
        vh.AddUIVertexTriangleStream(vertexList);
    }

    public void ModifyVertices(List<UIVertex> vertexList)
    {
        int count = vertexList.Count;
        if (count == 0)
        {
            return;
        }
        float bottomY = vertexList[0].position.y;
        float topY = vertexList[0].position.y;

        // Starting both bounds at vertex 0 makes the else-if enough, since one y cannot be both
        // above the top and below the bottom.
        for (int i = 1; i < count; i++)
        {
            float y = vertexList[i].position.y;
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        float uiElementHeight = topY - bottomY;

        for (int i = 0; i < count; i++)
        {
            UIVertex uiVertex = vertexList[i];
            // The blend factor is (y - bottomY) / height; with bottom 0 and top 20, a vertex at y
            // 5 gets the colour a quarter of the way from bottomColor to topColor.
            uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / uiElementHeight);
            vertexList[i] = uiVertex;
        }
    }
}
