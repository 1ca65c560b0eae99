/*
 * Visual kinds of level buttons, numbered implicitly from 0 for LevelButtonLocked.
 */
using UnityEngine;

public enum LevelButtonType 
{
    LevelButtonLocked,
    LevelButtonCurrent,
    LevelButton,
    LevelButtonWIP,
    LevelAvata    
}
