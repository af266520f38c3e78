/*
 * UI mesh effect that widens the letter spacing of a Text by shifting each character right by
 * _textSpacing times its index in its line. ModifyMesh splits the text on newlines into Line
 * ranges over the triangle stream, which has six vertices per character. It then moves those
 * vertices and writes them back to the mesh storage, which has four vertices per character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/TextSpacing")]
public class TextSpacing : BaseMeshEffect
{
    public float _textSpacing = 1;

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive() || vh.currentVertCount == 0)
        {
            return;
        }

        var text = GetComponent<Text>();
        if (text == null)
        {
            Debug.LogError("Missing Text component");
            return;
        }

        var vertices = new List<UIVertex>();
        vh.GetUIVertexStream(vertices);
        var charCount = vh.currentIndexCount;

        var rows = text.text.Split('\n');
        var lines = new Line[rows.Length];

        // 欲处理文字顶点索引，梳理出行结构
        for (var i = 0; i < lines.Length; i++)
        {
            if (i == 0)
            {
                // Every row except the last counts one extra character for its newline. With rows
                // "ab" and "cd", the first row spans stream indices 0 to 17 and the next row
                // starts at 18.
                lines[i] = new Line(0, rows[i].Length + 1); // 计算上次多了一个空格导致最后的X对齐不正确
            }
            else if (i > 0 && i < lines.Length - 1)
            {
                lines[i] = new Line(lines[i - 1].EndVertexIndex + 1, rows[i].Length + 1); // 计算上次多了一个空格导致最后的X对齐不正确
            }
            else
            {
                lines[i] = new Line(lines[i - 1].EndVertexIndex + 1, rows[i].Length);
            }
        }

        for (var i = 0; i < lines.Length; i++)
        {
            // Starting six vertices in leaves the first character of each line where it is.
            for (var j = lines[i].StartVertexIndex + 6; j <= lines[i].EndVertexIndex; j++)
            {
                if (j < 0 || j >= vertices.Count)
                    continue;

                // 修改顶点
                var vertex = vertices[j];
                // Integer division gives the character index within the line, so with spacing 2
                // the third character (offsets 12 to 17) moves 4 units.
                vertex.position += new Vector3(_textSpacing * ((j - lines[i].StartVertexIndex) / 6), 0, 0);
                vertices[j] = vertex;

                // 对修改后的点设置回原来的顶点
                if (j % 6 <= 2)
                {
                    vh.SetUIVertex(vertex, j / 6 * 4 + j % 6);
                }
                if (j % 6 == 4)
                {
                    vh.SetUIVertex(vertex, j / 6 * 4 + j % 6 - 1);
                }
            }
        }
    }
}

/// <summary>
/// Range of triangle-stream vertices for one line at six per character, so start 18 with length 2
/// gives end 29 and count 12.
/// </summary>
public class Line
{
    int _startVertexIndex;
    int _endVertexIndex;
    int _vertexCount;

    public Line(int startVertexIndex, int length)
    {
        _startVertexIndex = startVertexIndex;
        _endVertexIndex = length * 6 - 1 + startVertexIndex;
        _vertexCount = length * 6;
    }

    public int StartVertexIndex { get { return _startVertexIndex; } }
    public int EndVertexIndex { get { return _endVertexIndex; } }
    public int VertexCount { get { return _vertexCount; } }
}
