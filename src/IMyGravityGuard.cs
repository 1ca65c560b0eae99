/*
 * Gravity guard contract returning a list of Side directions from GetPDirection.
 */
using System.Collections.Generic;
using Yurowm.GameCore;
public interface IMyGravityGuard
{
	List<Side> GetPDirection();
}
