/*
 * Line bomb contract storing a Side enumerator and a rotated flag, each with getter and setter.
 */
using System.Collections.Generic;
using Yurowm.GameCore;
public interface IMyRotateLineBomb
{
    IEnumerator<Side> GetSides();
    void SetSides(IEnumerator<Side> iSides);
    bool GetIsRotated();
    void SetRotate(bool isRotated);
}
