/*
 * Holds the vertex range that one line of text takes in a UI text mesh, counting six vertices per
 * character.
 */
using UnityEngine;

//单个文本
public class Line
{
    private int _startVertexIndex;  //顶点起始下标
    private int _endVertexIndex;    //顶点中止下标
    private int _vertexCount;       //顶点数量

    public int StartVertexIndex { get { return _startVertexIndex; } }
    public int EndVertexIndex { get { return _endVertexIndex; } }
    public int VertexCount { get { return _vertexCount; } }

    public Line(int startVertexIndex, int length)
    {
        _startVertexIndex = startVertexIndex;
        // With start 12 and length 3, the line has 18 vertices, from index 12 to 29.
        _endVertexIndex = length * 6 - 1 + startVertexIndex;
        _vertexCount = length * 6;//顶点总数量是每个字符6个顶点
    }
}
