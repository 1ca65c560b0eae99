using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// Counts destroyed blocks of the target kind per color; a color is only counted while its
/// remaining target is above zero.
/// </summary>
public class MyBlockColorCollectionGoal : ColorCollectionGoal
{
	[ContentSelector(typeof(IMyBlockColored))]
	public ISlotContent target;

	protected override void OnSlotContentPrepareToDestroy(ISlotContent content)
	{
		if (!target.EqualContent(content))
			return;
		if (content is IMyBlockColored)
		{
			IMyBlockColored myBlockColored = content as IMyBlockColored;
			if (this.colorTarget.Get(myBlockColored.color) > 0)
			{
				if (this.collectionEffect)
				{
					CollectionEffect collectionEffect = Content.Emit(this.collectionEffect);
					collectionEffect.transform.SetParent(MonoBehaviourAssistant<FieldAssistant>.main.sceneFolder);
					collectionEffect.transform.Reset();
					collectionEffect.transform.position = content.transform.position;
					collectionEffect.SetItem(content, ItemColor.Unknown);
					collectionEffect.SetTarget(this.colorCounters[myBlockColored.color].nodeTarget);
					collectionEffect.Repaint(myBlockColored.color);
					// With an effect, the counter drops only when the effect reaches its node, so
					// the goal check waits for the animation. Blocks destroyed before the effects
					// arrive all pass the check above, so the count stops at zero.
					collectionEffect.onReach += () =>
					{
						if (colorTarget[myBlockColored.color] > 0)
							colorTarget[myBlockColored.color]--;
						Control();
					};
					collectionEffect.Play();
				}
				else
				{
					colorTarget[myBlockColored.color]--;
					Control();
				}
			}
		}
	}
}
