/*
 * Subclasses decide whether a chip may be generated at a position.
 */
using Yurowm.GameCore;

public abstract class GeneratedChipController
{
	public abstract bool CanItBeGenerated(int2 position);
}
