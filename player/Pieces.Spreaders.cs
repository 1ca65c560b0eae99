// The spreading pieces: the dirt and glass creators (the big one covers 2 x 3 slots) with
// their cooldown gauge and the node that carries their Dirt or Glass to a slot; the ice, the cloud,
// the lava and their creators; the dynamite.
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        static partial void BuildSpreaders(Content content, MyGameAssistant assistant) {
            NodeEffect node = Node(Builder.Prefab<NodeEffect>("CreatorNode", "bodyTrans", null));
            Register(content, node);
            Piece<Dirt>(content, "Dirt");
            Piece<Glass>(content, "Glass");

            Creator(Piece<MyDirtCreator>(content, "MyDirtCreator", "mbdAni", null, "axeEffect", axe, "nodeEffect", node, "mgage", null,
                "icon", Resources.Load<Sprite>("dirtCreator")));
            Creator(Piece<MyGlassCreator>(content, "MyGlassCreator", "mbdAni", null, "axeEffect", axe, "nodeEffect", node, "mgage", null,
                "icon", Resources.Load<Sprite>("glassCreator")));
            BlockCarrierEffect carrier = content.cItems.Select(x => x.GetComponent<BlockCarrierEffect>()).First(x => x);
            Creator(Piece<MyBigDirtCreator>(content, "MyBigDirtCreator", "mbdAni", null, "axeEffect", axe, "nodeEffect", node, "mgage", null,
                "carrierEffect", carrier, "icon", Resources.Load<Sprite>("bigDirtCreator")));

            Piece<Ice>(content, "Ice");
            Piece<MyCloud>(content, "MyCloud");
            Piece<LavaChip>(content, "LavaChip");
            Piece<Dynamite>(content, "Dynamite");
            MyIceCreator ice = Piece<MyIceCreator>(content, "MyIceCreator", "mbAni", null);
            Builder.Set(ice, "mbAni", Idle(ice, "mbAni"));
            MyCloudCreator cloud = Piece<MyCloudCreator>(content, "MyCloudCreator", "mbAni", null);
            Builder.Set(cloud, "mbAni", Idle(cloud, "mbAni"));
        }

        // A creator's body and gauge.
        static void Creator(Component creator) {
            Body(creator, "mbdAni");
            Gage(creator);
        }
    }
}
