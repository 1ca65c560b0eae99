// The big multi-cell blocks: MyBigBlock and the jumping BigJumpNMoveBlcok, each with its body (hearts
// label, random idle), and the carrier that takes a defeated one away with a coloured rider.
using System.Collections.Generic;
using System.Linq;
using Puppet2D;
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        static partial void BuildBigBlocks(Content content, MyGameAssistant assistant) {
            GameObject rider = ((Component) Builder.Prefab<MyPoolItem>("CarrierRider", "gameObject", null, "transform", null)).gameObject;
            rider.AddComponent<MySpriteRendererMaskInterAction>();
            rider.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("carrierRider");
            BlockCarrierEffect carrier = Builder.Prefab<BlockCarrierEffect>("BlockCarrierEffect", "reachTime", new FloatRange(0.6f, 0.9f));
            SetSpriteColor character = Builder.Make<SetSpriteColor>(carrier.transform, "character", "action", SetSpriteColor.Action.ColoredBody,
                "sprites", ItemColorUtils.physicalColors.Select(c => new SetSpriteColor.SpriteInfo { color = c, prefab = rider }).ToList());
            Builder.Set(carrier, "characters", new[] { character });
            Register(content, Painted(carrier));

            MyBigBlock big = Piece<MyBigBlock>(content, "MyBigBlock", "mbdAni", null, "axeEffect", axe, "carrierEffect", carrier,
                "icon", Resources.Load<Sprite>("bigBlock"));
            Body(big, "mbdAni");
            ((Transform) Builder.Get(big, "flipRoot")).gameObject.AddComponent<Puppet2D_GlobalControl>();

            BigJumpNMoveBlcok jump = Piece<BigJumpNMoveBlcok>(content, "BigJumpNMoveBlcok", "mbdAni", null, "axeEffect", axe, "carrierEffect", carrier,
                "hitterSlots", new List<Slot>(), "icon", Resources.Load<Sprite>("bigJumpBlock"), "mgage", null);
            Body(jump, "mbdAni");
            Gage(jump);
        }

        // The cooldown gauge of a block (its mgage): a pip for each move of the longest cooldown, each
        // with its light.
        static void Gage(Component block) {
            MyGageOnOff gage = Builder.Make<MyGageOnOff>(block.transform, "mgage");
            List<GameObject> pips = new List<GameObject>(), lights = new List<GameObject>();
            for (int i = 0; i < IBlock.CoolTimeMaxCount; i++) {
                GameObject pip = new GameObject("pip" + i);
                pip.transform.SetParent(((Component) Builder.Get(gage, "mGrid")).transform, false);
                GameObject light = new GameObject("on");
                light.transform.SetParent(pip.transform, false);
                light.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("gageOn");
                pips.Add(pip);
                lights.Add(light);
            }
            Builder.Set(gage, "gageBGItem", pips);
            Builder.Set(gage, "gageOnItem", lights);
            Builder.Set(block, "mgage", gage);
        }

        // A random idle among two.
        static MyBlockRandomAni Idle(Component block, string name) {
            return Builder.Make<MyBlockRandomAni>(block.transform, name, "idleInfos",
                new[] { new IdleStateInfo { stateValue = 0 }, new IdleStateInfo { stateValue = 1 } });
        }

        // The body of a big block: its hearts under heartRoot, and a random idle among two.
        static void Body(Component block, string field) {
            MyBlockRandomAni idle = Idle(block, "idle");
            MyBlockBody body = Builder.Make<MyBlockBody>(block.transform, field, "mrAni", idle, "sma", null, "mTrans", null);
            body.mTrans = body.transform;
            ((Component) Builder.Get(body, "lifeLabel")).transform.SetParent(((GameObject) Builder.Get(body, "heartRoot")).transform, false);
            Builder.Set(block, field, body);
        }
    }
}
