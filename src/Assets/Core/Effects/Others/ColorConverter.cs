/*
 * Adds an extension method that turns a Color into a Color32 using Unity's built-in explicit cast.
 */
using UnityEngine;

public static class ColorConverter
{
    public static Color32 To32(this Color col)
    {
        return (Color32)col;
    }
}
