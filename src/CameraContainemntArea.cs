/*
 * Serializable data: a rectangle, a circle centre and radius, a circle flag, and an unserialized
 * in-area flag.
 */
using System;

[System.Serializable()]
public class CameraContainemntArea
{
    public UnityEngine.Rect squareArea;
    public bool isCircle;

    public UnityEngine.Vector2 circleCenter;
    public float circleRadius;

    [NonSerialized()]
    public bool isCameraInArea;

    public CameraContainemntArea()
    {
    }
}
