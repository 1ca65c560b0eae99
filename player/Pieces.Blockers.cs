// The layered blockers beside MyDestroyableBlock: the grating over a chip, the block that
// conveyors do not carry, the directional block, the block that hits pass by and the undead one.
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        static partial void BuildBlockers(Content content, MyGameAssistant assistant) {
            Piece<MyGratingBlock>(content, "MyGratingBlock", "axeEffect", axe, "destroyEffect", Burst("GratingBreak"),
                "layerDownEffect", Burst("GratingLayerDown"), "blockImage", Layers("grating", 4).layerSprite.ToArray());
            Piece<NonMovingNormalBlock>(content, "NonMovingNormalBlock", "axeEffect", axe);
            Piece<MyDirectionalBlock>(content, "MyDirectionalBlock", "axeEffect", axe);
            Piece<MyDontDestroyableBlock>(content, "MyDontDestroyableBlock");
            Piece<UndeadNonPercingBlock>(content, "UndeadNonPercingBlock");
        }
    }
}
