// The rest of the board's pieces: the healer that sends heal nodes to damaged blockers, the UFO that
// rides on a chip and hops to a neighbouring one, the painter block with the rocket that its
// reaction sends to repaint the board (MyGameAssistant's painterBlockRocketEffect), and the paint
// bucket with its colour.
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        static partial void BuildMisc(Content content, MyGameAssistant assistant) {
            NodeEffect heal = Node(Builder.Prefab<NodeEffect>("HealNode", "bodyTrans", null));
            Register(content, heal);
            MyHealer healer = Piece<MyHealer>(content, "MyHealer", "mbdAni", null, "axeEffect", axe, "nodeEffect", heal,
                "effectGos", null, "icon", Resources.Load<Sprite>("healer"));
            Body(healer, "mbdAni");

            MyUFOBlock ufo = Piece<MyUFOBlock>(content, "MyUFOBlock", "mbdAni", null, "axeEffect", axe, "effectGos", null,
                "icon", Resources.Load<Sprite>("ufo"));
            Body(ufo, "mbdAni");

            MyPainterBlock painter = Piece<MyPainterBlock>(content, "MyPainterBlock", "mbdAni", null, "axeEffect", axe, "effectGos", null,
                "icon", Resources.Load<Sprite>("painter"));
            Body(painter, "mbdAni");
            RocketEffect rocket = Builder.Prefab<RocketEffect>("PainterRocket", "bodyTrans", null);
            rocket.speed = new FloatRange(8f, 10f);
            rocket.offsetDistace = new FloatRange(0.5f, 1f);
            rocket.offsetAngle = new FloatRange(-30f, 30f);
            Register(content, rocket);
            assistant.painterBlockRocketEffect = rocket;

            Piece<MyColorChangeBucket>(content, "MyColorChangeBucket");
        }
    }
}
