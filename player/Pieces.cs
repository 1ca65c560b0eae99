// The gameplay pieces of the scene's Content list, as the scene file holds them, named as the level
// files and the code look them up; and MyGameAssistant's sprite tables for them (blank placeholder
// art, one sprite a layer). Their pooled effects are MyParticlePoolItem bursts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        // The axe that flies from a match to the layered blocks beside it.
        static MyAxeEffect axe;

        public static void Build(Content content, MyGameAssistant assistant) {
            assistant.destroyableBlockTypeInfo = new List<MyDestroyableBlockType> { BlockType("destroyable", 1, 4) };
            assistant.lDirectionalBlock = new List<MyDestroyableBlockType> { BlockType("directional", 2, 4) };
            assistant.nonMovableBlockInfo = new List<MyLayerImageInfo> { Layers("nonMovable", 4) };

            axe = Node(Builder.Prefab<MyAxeEffect>("MyAxeEffect", "hitEffectsPrefab", new[] { Burst("AxeHit") }));
            Register(content, Painted(axe));
            Piece<MyDestroyableBlock>(content, "MyDestroyableBlock", "axeEffect", axe, "destroyEffect", Burst("BlockBreak"),
                "layerDownEffect", Burst("BlockLayerDown"));

            BuildMixes(content, assistant);
            BuildRockets(content, assistant);
            BuildBlockers(content, assistant);
            BuildRainbows(content, assistant);
            BuildBigBlocks(content, assistant);
            BuildMisc(content, assistant);
            BuildNear(content, assistant);
            BuildSpreaders(content, assistant);
            BuildGoals(content, assistant);
            BuildBoard(content, assistant);

            foreach (ISlotContent piece in content.cItems.Select(x => x.GetComponent<ISlotContent>()).Where(x => x))
                assistant.lchipIcon.Add(new MyChipIcon { target = piece });
        }

        // Each family of pieces, in its own file.
        static partial void BuildMixes(Content content, MyGameAssistant assistant);
        static partial void BuildRockets(Content content, MyGameAssistant assistant);
        static partial void BuildBlockers(Content content, MyGameAssistant assistant);
        static partial void BuildRainbows(Content content, MyGameAssistant assistant);
        static partial void BuildBigBlocks(Content content, MyGameAssistant assistant);
        static partial void BuildMisc(Content content, MyGameAssistant assistant);
        static partial void BuildNear(Content content, MyGameAssistant assistant);
        static partial void BuildSpreaders(Content content, MyGameAssistant assistant);
        static partial void BuildGoals(Content content, MyGameAssistant assistant);
        static partial void BuildBoard(Content content, MyGameAssistant assistant);

        // A piece: its prefab with the animator and sound that every content has.
        static T Piece<T>(Content content, string name, params object[] fields) where T : ISlotContent {
            T piece = Builder.Prefab<T>(name, fields);
            piece.gameObject.AddComponent<ContentAnimator>();
            piece.gameObject.AddComponent<ContentSound>();
            Register(content, Painted(piece));
            return piece;
        }

        // The sprite that each SetSpriteColor of the prefab colours.
        static T Painted<T>(T prefab) where T : Component {
            foreach (SetSpriteColor ssc in prefab.GetComponentsInChildren<SetSpriteColor>(true))
                if (!ssc.GetComponent<SpriteRenderer>()) ssc.gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(prefab.name);
            return prefab;
        }

        static void Register(Content content, Component prefab) { content.cItems.Add(prefab.gameObject); }

        static T Node<T>(T effect) where T : NodeEffect {
            effect.speed = new FloatRange(2f, 3f);
            effect.offsetDistace = new FloatRange(0.5f, 1f);
            effect.offsetAngle = new FloatRange(-30f, 30f);
            return effect;
        }

        // A pooled burst that goes back to the pool when it has played.
        static GameObject Burst(string name) {
            return ((Component) Builder.Prefab<MyParticlePoolItem>(name, "gameObject", null, "transform", null)).gameObject;
        }

        static MyLayerImageInfo Layers(string name, int count) {
            return new MyLayerImageInfo { layerSprite = Enumerable.Range(1, count).Select(i => Resources.Load<Sprite>(name + "_layer" + i)).ToList() };
        }

        static MyDestroyableBlockType BlockType(string name, int shapes, int layers) {
            return new MyDestroyableBlockType { shapeImageInfo = Enumerable.Range(0, shapes).Select(s => Layers(name + "_shape" + s, layers)).ToList() };
        }
    }
}
