/*
 * Stores an item color for a target counter and pushes each newly set color to every assigned
 * color setter.
 */
using UnityEngine;

public class TargetCounterColor : TargetCounter
{
    [SerializeField]
    private TargetCounterSetColor[] sColors;
    
    protected ItemColor _color;
    public virtual ItemColor color
    {
        get { return _color; }
        set
        {
            _color = value;
            // With an empty array, only the stored color changes.
            for(int i=0; i<sColors.Length; i++)
                sColors[i].SetColor( _color, false );
        }
    }
}
