/*
 * Builds the colour-lock block and both rainbow bombs as registered pieces, then gives each piece
 * one gem per physical colour through Gems, with every gem using the same break burst. The two
 * bombs also share one firework rocket and one strike node, and each gets a ring of empty
 * slot-background transforms from SlotBackgrounds, built in the same colour order as its gems.
 */
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

// The colour-lock block and the rainbow bombs (the big one covers 2 x 3 slots): a gem of each
// colour (a child named after its colour, tinted by its SetSpriteColor), of which the level's
// colours stay; the bombs' firework and the strikes that it spreads.
namespace Player {
    public static partial class Pieces {
        static partial void BuildRainbows(Content content, MyGameAssistant assistant) {
            // One pooled burst, given to every gem of all three pieces as its destroy effect.
            GameObject gemBreak = Burst("RainbowGemBreak");

            MyRainbowBlock block = Piece<MyRainbowBlock>(content, "MyRainbowBlock", "axeEffect", axe, "destroyEffect", Burst("RainbowBlockBreak"),
                "effectGos", null, "icon", Resources.Load<Sprite>("rainbowBlock"));
            // The block's gems hang under its mGrid component, not under a body root.
            block.rItem = Gems((Component) Builder.Get(block, "mGrid"), gemBreak);

            RocketEffect firework = Builder.Prefab<RocketEffect>("RainbowFirework", "bodyTrans", null);
            // Faster than the 2 to 3 that Node gives the strike below.
            firework.speed = new FloatRange(8f, 10f);
            firework.offsetDistace = new FloatRange(0.5f, 1f);
            firework.offsetAngle = new FloatRange(-30f, 30f);
            Register(content, firework);
            NodeEffect strike = Node(Builder.Prefab<NodeEffect>("RainbowStrike", "bodyTrans", null));
            Register(content, strike);

            MyRainbowBomb bomb = Piece<MyRainbowBomb>(content, "MyRainbowBomb", "axeEffect", axe, "startBombEffect", firework,
                "spreadBombEffect", strike, "effectGos", null, "icon", Resources.Load<Sprite>("rainbowBomb"));
            // The small bomb's bodyRoot holds a GameObject and the big bomb's holds a Transform,
            // so the casts differ; the wrong cast would throw InvalidCastException.
            Transform body = ((GameObject) Builder.Get(bomb, "bodyRoot")).transform;
            bomb.rItem = Gems(body, gemBreak);
            Builder.Set(bomb, "lslotBG", SlotBackgrounds(body));

            MyBigRainbowBomb bigBomb = Piece<MyBigRainbowBomb>(content, "MyBigRainbowBomb", "axeEffect", axe, "startBombEffect", firework,
                "spreadBombEffect", strike, "icon", Resources.Load<Sprite>("bigRainbowBomb"));
            Transform bigBody = (Transform) Builder.Get(bigBomb, "bodyRoot");
            bigBomb.rItem = Gems(bigBody, gemBreak);
            Builder.Set(bigBomb, "lslotBG", SlotBackgrounds(bigBody));
        }

        // A gem of each colour under parent.
        static RainbowItem[] Gems(Component parent, GameObject breakEffect) {
            return ItemColorUtils.physicalColors.Select(color => {
                SetSpriteColor paint = Builder.Make<SetSpriteColor>(parent.transform, color.ToString(), "nonColoredBodyPrefab", null, "defaultMaskAction", null);
                // Piece ran Painted before these gems existed, so each gem adds its own renderer
                // here with the shared gem sprite.
                paint.gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("rainbowGem");
                return new RainbowItem { color = color, itemRoot = paint.gameObject, sSColor = paint, destroyEffectKey = breakEffect };
            }).ToArray();
        }

        // The ring's places, one a colour.
        static System.Collections.Generic.List<Transform> SlotBackgrounds(Component parent) {
            return ItemColorUtils.physicalColors.Select(c => {
                // Named slotBG_ plus the colour and built in physicalColors order, so these
                // transforms line up one to one with the gems.
                Transform t = new GameObject("slotBG_" + c).transform;
                t.SetParent(parent.transform, false);
                return t;
            }).ToList();
        }
    }
}
