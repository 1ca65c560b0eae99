// The mixes of two special chips that the swap rule's table gives (a cross of lines for two line
// bombs, a big diamond for two bombs, three lines for a line bomb with a bomb) with the effects that
// they play; and the gray rocket of the click mode, with its pooled body.
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        static partial void BuildMixes(Content content, MyGameAssistant assistant) {
            LineExplosionEffect line = Builder.Prefab<LineExplosionEffect>("LineExplosionEffect", "speed", 0.05f);
            Register(content, line);
            ParticleEffect small = Builder.Prefab<ParticleEffect>("SmallExplosionEffect");
            Register(content, small);
            IChipMix cross = Builder.Prefab<CrossExplosionMix>("CrossExplosionMix", "top", true, "right", true, "bottom", true, "left", true, "lineEffect", line);
            IChipMix big = Builder.Prefab<BigExplosionMix>("BigExplosionMix", "smallExplosionEffect", small);
            IChipMix lines = Builder.Prefab<MyLineExplosionMix>("MyLineExplosionMix", "offset", 1, "lineEffect", line);

            MatchThreeSwapRule rule = Named<MatchThreeSwapRule>(content, "MatchThreeSwap");
            string[] lineBombs = { "HLineBomb", "VLineBomb", "CrossBomb" };
            for (int i = 0; i < lineBombs.Length; i++) {
                for (int j = i; j < lineBombs.Length; j++)
                    rule.mixes.Add(Mix(content, lineBombs[i], lineBombs[j], cross));
                rule.mixes.Add(Mix(content, lineBombs[i], "SimpleBomb", lines));
            }
            rule.mixes.Add(Mix(content, "SimpleBomb", "SimpleBomb", big));
        }

        static partial void BuildRockets(Content content, MyGameAssistant assistant) {
            GameObject body = ((Component) Builder.Prefab<MyPoolItem>("GrayRocketBody", "gameObject", null, "transform", null)).gameObject;
            body.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("grayRocket");
            Piece<GrayRocketChip>(content, "GrayRocketChip", "bodyPrefab", body, "mixingNodeEffect", Named<NodeEffect>(content, "NodeEffect"),
                "renderers", new Renderer[0], "icon", Resources.Load<Sprite>("grayRocket"));
        }

        static T Named<T>(Content content, string name) {
            return content.cItems.First(x => x.name == name).GetComponent<T>();
        }

        static BombMix Mix(Content content, string first, string second, IChipMix mix) {
            return new BombMix { firstBomb = Named<IChip>(content, first), secondBomb = Named<IChip>(content, second), mix = mix };
        }
    }
}
