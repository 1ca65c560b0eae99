// The board's modifiers and extensions: the breakable wall on a slot's top and left edges
// (MyGameAssistant's wall sprites, a layer each), the slot gate that a guard closes, the anti-gravity
// extension with its arrow icon, and the conveyor extension (MyMovingSlot) with its belt tiles, the
// direction guide on each belt slot, the masks at a belt's ends and the mask camera.
using System.Collections.Generic;
using ToJ;
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        static partial void BuildBoard(Content content, MyGameAssistant assistant) {
            assistant.wallTypeInfo = new List<MyLayerImageInfo> { Layers("wall", 3) };
            Piece<MyDestroyableWall>(content, "MyDestroyableWall", "destroyingEffect", Effect(content, "WallBreak"));
            MySlotActiveModifier gate = Piece<MySlotActiveModifier>(content, "MySlotActiveModifier");
            ((Transform) Builder.Get(gate, "guardImage")).gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("gateGuard");

            MyGravityIcon icon = Builder.Prefab<MyGravityIcon>("GravityIcon");
            ((SpriteRenderer) Builder.Get(icon, "icon")).sprite = Resources.Load<Sprite>("gravityArrow");
            Register(content, Builder.Prefab<AntiGravitation>("AntiGravitation", "gravityIcon", icon.transform));

            MyMovingSlot belts = Builder.Prefab<MyMovingSlot>("MyMovingSlot", "slotRenderer", BeltTiles(content), "chipRenderMaskStart", BeltMask(content, "BeltMaskStart"),
                "chipRenderMaskEnd", BeltMask(content, "BeltMaskEnd"), "mGuid", BeltGuide(content), "maskCamControl", MaskCamera(content),
                "sound", null, "defaultSpriteMaterial", new Material { name = "Sprites-Default" }, "renderLayer", 1);
            belts.gameObject.AddComponent<ContentSound>();
            Register(content, belts);
        }

        static SlotRenderer BeltTiles(Content content) {
            SlotRenderer tiles = Builder.Prefab<SlotRenderer>("BeltTiles", "tile", Resources.Load<Sprite>("beltTile"));
            Register(content, tiles);
            return tiles;
        }

        // A sprite mask, where chips slide off or onto an open belt.
        static Transform BeltMask(Content content, string name) {
            SpriteMask mask = Builder.Prefab<SpriteMask>(name);
            Register(content, mask);
            return mask.transform;
        }

        // The arrows on a belt slot's sides (a flickering sprite each) and its corner guides.
        static MovingSlotDirectionGuide BeltGuide(Content content) {
            MovingSlotDirectionGuide guide = Builder.Prefab<MovingSlotDirectionGuide>("MovingSlotDirectionGuide",
                "topEffect", null, "rightEffect", null, "bottomEffect", null, "leftEffect", null, "mTrans", null);
            Sprite[] sprites = { Resources.Load<Sprite>("beltArrow1"), Resources.Load<Sprite>("beltArrow2") };
            foreach (string side in new[] { "topEffect", "rightEffect", "bottomEffect", "leftEffect" })
                Builder.Set(guide, side, Builder.Make<MovingSlotGuidEffect>(guide.transform, side, "sprites", sprites).gameObject);
            guide.mTrans = guide.transform;
            Register(content, guide);
            return guide;
        }

        // The camera that draws the field into the mask texture (off except while the field moves).
        static MyMaskCamControl MaskCamera(Content content) {
            MyMaskCamControl control = Builder.Prefab<MyMaskCamControl>("MyMaskCamControl", "cam", null);
            control.gameObject.AddComponent<Camera>().orthographic = true;
            ((Mask) Builder.Get(control, "mask")).gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "MaskQuad" };
            ((SpriteRenderer) Builder.Get(control, "maskSourceRender")).sharedMaterial = new Material { name = "SpriteMasked" };
            Register(content, control);
            return control;
        }
    }
}
