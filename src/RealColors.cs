/*
 * Maps item colors to fixed opaque display colors; for example, Red becomes about (0.85, 0.11, 0,
 * 1).
 */
using System.Collections.Generic;
using UnityEngine;

public static class RealColors
{
    private static Dictionary<ItemColor, Color> colors = new Dictionary<ItemColor, Color>{
		{ItemColor.Red, new Color(217f / 255f, 28f / 255f, 0f / 255f,1)},
		{ItemColor.Green, new Color(150f / 255f, 230f / 255f, 23f / 255f,1)},
		{ItemColor.Blue, new Color(10f / 255f , 105f / 255f, 252f / 255f, 1)},
		{ItemColor.Yellow, new Color(255f / 255f , 214f / 255f, 0,1)},
		{ItemColor.Purple, new Color(242f / 255f, 23f / 255f, 250f / 255f, 1 )},
		{ItemColor.Orange, new Color(255f/ 255f, 99f / 255f, 5f / 255f,1)}
	};

    public static Color Get(ItemColor color)
    {
        // Non-physical colors, and any key whose lookup throws, fall through to white.
        try
        {
            if (color.IsPhysicalColor())
                return colors[color];
        }
        catch (System.Exception)
        {
        }
        return Color.white;
    }

}
