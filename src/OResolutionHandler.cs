/*
 * Returns Unity's screen size in pixels as floats, so dividing them keeps fractions.
 */
using UnityEngine;

public class OResolutionHandler
{
    public static float screenWidth()
    {
        return Screen.width;
    }

    public static float screenHeight()
    {
        return Screen.height;
    }
}
