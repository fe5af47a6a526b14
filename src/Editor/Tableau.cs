/*
 * Serializable flat arrays read as 2D grids of width sx and height sy, one generic and one of
 * bools whose array carries a marker attribute.
 */
using UnityEngine;
using System;


[Serializable]
public class TableauRoot
{
    public TableauRoot() { }
}

[Serializable]
public class Tableau<T> : TableauRoot
{
    public int sx;
    public int sy;
    public T[] content;

    public Tableau() { }

    /// <summary>
    /// Row-major: (x, y) maps to x + sx*y, so with sx = 3 the cell (2, 1) is index 5. If content's
    /// length no longer equals sx*sy, it is replaced by a fresh default-filled array and the old
    /// values are lost.
    /// </summary>
    public T this[int x, int y]
    {
        get
        {
            if (content.Length != sx * sy)
                content = new T[sx * sy];

            return content[x + sx * y];
        }
        set
        {
            if (content.Length != sx * sy)
                content = new T[sx * sy];

            content[x + sx * y] = value;
        }
    }
}

[Serializable]
public class TableauBool : TableauRoot
{
    public int sx;
    public int sy;

    [BoolToogleSwitch]
    public bool[] content;

    public TableauBool() { }

    public bool this[int x, int y]
    {
        get
        {
            if (content.Length != sx * sy)
                content = new bool[sx * sy];

            return content[x + sx * y];
        }
        set
        {
            if (content.Length != sx * sy)
                content = new bool[sx * sy];

            content[x + sx * y] = value;
        }
    }
}

public class BoolToogleSwitch : PropertyAttribute
{
    public BoolToogleSwitch()
    {

    }
}
