/*
 * A mesh effect for a UI Text that widens the gap between characters by moving each character's
 * vertices to the right, then re-centers or right-aligns each line. It splits the text on newlines
 * and maps each line to a vertex range through Line. The mapping counts six vertices per
 * character, plus one slot for the newline on every line except the last. Shifted vertices are
 * kept in a local list and written back to the VertexHelper by mapping each stream index to its
 * quad index. Left-aligned lines are left as shifted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//使用场景：阿拉伯文字母间隙
//初步解决阿拉伯文小字母中间空白处直接控制字母间隙的方案
[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    /// <summary>
    /// Extra horizontal distance per character step: the k-th character of a line moves right by k
    /// times this value.
    /// </summary>
    public float _textSpacing = 1.0f;


    public override void ModifyMesh(VertexHelper vh)
    {
        // Skips the work when the effect is disabled or the mesh is empty.
        if (!IsActive() || vh.currentVertCount == 0) return;

        Text text = GetComponent<Text>();
        if (text == null)
        {
            Debug.LogError("Missing Text component");
            return;
        }

        List<UIVertex> vertexList = new List<UIVertex>();
        // The stream expands each quad into two triangles, six vertices per character, which is
        // the layout the Line ranges index into.
        vh.GetUIVertexStream(vertexList);

        string[] strList = text.text.Split('\n');
        Line[] lines = new Line[strList.Length];

        //根据换行符划分单行文本
        for (int i = 0; i < lines.Length; i++) { 
            if (i == 0)
            {
                lines[i] = new Line(0, strList[i].Length + 1);
            }
            else if(i > 0 && i < (lines.Length - 1))
            {
                lines[i] = new Line(lines[i - 1].EndVertexIndex + 1, strList[i].Length + 1);
            }
            else
            {
                lines[i] = new Line(lines[i - 1].EndVertexIndex + 1, strList[i].Length);
            }
        }

        //记录单行文本顶点坐标
        for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
        {
            //刷新单行文本顶点原始坐标
            Vector3 originalStartPos = Vector3.zero;
            Vector3 originalEndPos = Vector3.zero;

            //刷新单行文本顶点现在坐标
            Vector3 newStartPos = Vector3.zero;
            Vector3 newEndPos = Vector3.zero;
 
            for (int vertexIndex = lines[lineIndex].StartVertexIndex; vertexIndex <= lines[lineIndex].EndVertexIndex; vertexIndex++)
            {
                // The bounds check skips indices past the stream when the text's vertex count
                // differs from the range computed here.
                if (vertexIndex >= 0 && vertexIndex < vertexList.Count)
                {
                    UIVertex v = vertexList[vertexIndex];
                    //单行文本首个顶点坐标
                    if (originalStartPos == Vector3.zero)
                    {
                        originalStartPos = new Vector3(v.position.x, v.position.y, v.position.z);
                    }

                    //单行文本最后个顶点坐标
                    originalEndPos = new Vector3(v.position.x, v.position.y, v.position.z);

                    //每个char应该有6个顶点,为了便于计算，从第1个char开始增加文本间隙
                    if (vertexIndex != 0)
                    {
                        // Integer division gives the character's place in the line: vertex 14 of a
                        // line starting at 0 is character 2 and moves 2 times the spacing.
                        v.position += new Vector3(_textSpacing * ((vertexIndex - lines[lineIndex].StartVertexIndex) / 6), 0, 0);
                    }
                    //这个位置需要重新计算，间隙增加后，文本长度增加，文本的对齐方式默认为左上角对齐
                    if (newStartPos == Vector3.zero)
                    {
                        newStartPos = new Vector3(v.position.x, v.position.y, v.position.z);
                    }
                    newEndPos = new Vector3(v.position.x, v.position.y, v.position.z);

                    vertexList[vertexIndex] = v;

                    //Unity的UI文本组件实际一个字由6个顶点组成的两个三角面拼接而成
                    //实际上一个字的坐标只需要4个顶点就可以
                    //所以这里只保存4个顶点坐标，丢弃多余的两个
                    //这样做是为了在后面设置文本对齐方式时可以统一计算偏移量
                    if (vertexIndex % 6 <= 2)
                    {
                        // Stream indices 0, 1 and 2 of each character map straight to quad
                        // vertices 0 to 2; index 4 maps to quad vertex 3 below. Stream index 10 is
                        // character 1, position 4, so it goes to quad index 7.
                        vh.SetUIVertex(v, (vertexIndex / 6) * 4 + vertexIndex % 6);
                    }

                    if (vertexIndex % 6 == 4)
                    {
                        vh.SetUIVertex(v, (vertexIndex / 6) * 4 + vertexIndex % 6 - 1);
                    }
                }
            }

            //根据单行文本对齐方式修改顶点坐标
            //左侧对齐→不处理
            //居中对齐
            if (text.alignment == TextAnchor.UpperCenter || text.alignment == TextAnchor.MiddleCenter || text.alignment == TextAnchor.LowerCenter)
            {
                //根据Text的特性，同样是居中对齐，增加间隙前后的宽度是不一样的，因为默认布局是左对齐
                //所以这里需要在最后统一纠正所有顶点的坐标
                Vector3 deviation = (originalStartPos + (originalEndPos - originalStartPos) / 2f) - (newStartPos + (newEndPos - newStartPos) / 2f);
                for (int vertexIndex = lines[lineIndex].StartVertexIndex; vertexIndex <= lines[lineIndex].EndVertexIndex; vertexIndex++)
                {
                    if (vertexIndex >= 0 && vertexIndex < vertexList.Count)
                    {
                        UIVertex v = vertexList[vertexIndex];
                        v.position += deviation;
                        vertexList[vertexIndex] = v;
                        if (vertexIndex % 6 <= 2)
                        {
                            vh.SetUIVertex(v, (vertexIndex / 6) * 4 + vertexIndex % 6);
                        }

                        if (vertexIndex % 6 == 4)
                        {
                            vh.SetUIVertex(v, (vertexIndex / 6) * 4 + vertexIndex % 6 - 1);
                        }
                    }
                }
            }
            //右侧对齐
            if (text.alignment == TextAnchor.UpperRight || text.alignment == TextAnchor.MiddleRight || text.alignment == TextAnchor.LowerRight)
            {
                // Moves the line back so its last vertex ends where it ended before the spacing
                // was added.
                Vector3 deviation = originalEndPos - newEndPos;
                for (int vertexIndex = lines[lineIndex].StartVertexIndex; vertexIndex <= lines[lineIndex].EndVertexIndex; vertexIndex++)
                {
                    if (vertexIndex >= 0 && vertexIndex < vertexList.Count)
                    {
                        UIVertex v = vertexList[vertexIndex];
                        v.position += deviation;
                        vertexList[vertexIndex] = v;
                        if (vertexIndex % 6 <= 2)
                        {
                            vh.SetUIVertex(v, (vertexIndex / 6) * 4 + vertexIndex % 6);
                        }

                        if (vertexIndex % 6 == 4)
                        {
                            vh.SetUIVertex(v, (vertexIndex / 6) * 4 + vertexIndex % 6 - 1);
                        }
                    }
                }
            }
        }
    }
}
