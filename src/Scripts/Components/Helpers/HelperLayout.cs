/*
 * Holds the name, target point, size and rotation flag of one helper sprite part, used when
 * compositing.
 */
using UnityEngine;

public class HelperLayout
{
    public HelperLayout(string iName, Vector2 iPoint, Vector2 iSize, bool iRotated)
    {
        name = iName;
        point = iPoint;
        size = iSize;
        rotated = iRotated;
    }

    public string name { get; private set; }

    public Vector2 point { get; private set; }

    public Vector2 size { get; private set; }

    public bool rotated { get; private set; }
}
