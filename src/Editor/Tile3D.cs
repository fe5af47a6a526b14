/*
 * Marks a tile by which of nine grid positions it occupies and whether it is an obstacle. From
 * that position it derives how many edges the tile touches and which ones.
 */
using UnityEngine;

public class Tile3D : MonoBehaviour
{
    public enum Place
    {
        CornerTopLeft,
        CornerTopRight,
        CornerBottomLeft,
        CornerBottomRight,
        Top,
        Left,
        Right,
        Bottom,
        Center
    }
    public Place p;

    public bool obstacle;

    public TableauBool grid;

    /// <summary>
    /// Corners touch two edges, sides one, Center none; -1 comes back only for a value outside the
    /// declared members.
    /// </summary>
    public int contraintesCount
    {
        get
        {
            switch (p)
            {
                case Place.CornerTopLeft:
                case Place.CornerTopRight:
                case Place.CornerBottomLeft:
                case Place.CornerBottomRight:
                    return 2;
                case Place.Top:
                case Place.Left:
                case Place.Right:
                case Place.Bottom:
                    return 1;
                case Place.Center:
                    return 0;
                default:
                    return -1;
            }
        }
    }

    /// <summary>
    /// Each edge flag is true for its own side and the two corners on it, e.g. CornerTopLeft makes
    /// left and top true.
    /// </summary>
    public bool left
    {
        get
        {
            return p == Place.CornerBottomLeft || p == Place.CornerTopLeft || p == Place.Left;
        }
    }
    public bool right
    {
        get
        {
            return p == Place.CornerBottomRight || p == Place.CornerTopRight || p == Place.Right;
        }
    }
    public bool top
    {
        get
        {
            return p == Place.CornerTopLeft || p == Place.CornerTopRight || p == Place.Top;
        }
    }
    public bool bottom
    {
        get
        {
            return p == Place.CornerBottomLeft || p == Place.CornerBottomRight || p == Place.Bottom;
        }
    }
}
