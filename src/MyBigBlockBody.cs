/*
 * Serializable pair of an int2 shapKey and a list of MyBlockBody entries.
 */
using Yurowm.GameCore;
using System.Collections.Generic;

[System.Serializable]
public class MyBigBlockBody
{
    public int2 shapKey;
    public List<MyBlockBody> lblockEffect;
}
