// The pieces that act on their neighbours after a move: the near-reaction blocks (small,
// big 2 x 2, and the egg that hatches a reactor of the colour that filled it), each with the icon of
// the piece that it throws; the content wizards (small, big 2 x 3) with their gauge, lightning and
// preview; the random box with the preview of its pieces flying in; and the coin chip.
using System.Collections.Generic;
using System.Linq;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        static partial void BuildNear(Content content, MyGameAssistant assistant) {
            BlockCarrierEffect carrier = content.cItems.Select(x => x.GetComponent<BlockCarrierEffect>()).First(x => x);

            MyNearReactionBlock near = Piece<MyNearReactionBlock>(content, "MyNearReactionBlock", "mbdAni", null, "msicon", null,
                "effectGos", null, "icon", Resources.Load<Sprite>("nearBlock"));
            Body(near, "mbdAni");
            Icon(near, "msicon");

            MyBigNearReactionBlock bigNear = Piece<MyBigNearReactionBlock>(content, "MyBigNearReactionBlock", "mbdAni", null, "msicon", null,
                "carrierEffect", carrier, "icon", Resources.Load<Sprite>("bigNearBlock"));
            Body(bigNear, "mbdAni");
            Icon(bigNear, "msicon");

            // The egg's reactor (its hearts and the part painted in the colour that filled the egg)
            // shows once it has hatched.
            MyEggNearReactionBlock egg = Piece<MyEggNearReactionBlock>(content, "MyEggNearReactionBlock", "reactorBody", null,
                "targetChip", null, "targetChipIcon", null, "mgage", null, "effectGos", null, "iconSprite", null,
                "eggDesroyEffect", Effect(content, "EggBreak"), "bodyDestroyEffect", Effect(content, "ReactorBreak"), "axeEffect", axe);
            Icon(egg, "targetChipIcon");
            GameObject reactor = (GameObject) Builder.Get(egg, "reactorBodyRoot");
            reactor.SetActive(false);
            Body(egg, "reactorBody");
            ((Component) Builder.Get(egg, "reactorBody")).transform.SetParent(reactor.transform, false);
            SetSpriteColor part = Paint(reactor.transform, "eggReactor");
            part.gameObject.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("eggReactor");
            Builder.Set(egg, "reactorPartSetColors", new[] { part });
            Builder.Set(egg, "iconSprite", Paint(egg.transform, "eggIcon"));
            Gage(egg);

            MyChangeContentWizard wizard = Piece<MyChangeContentWizard>(content, "MyChangeContentWizard", "mbdAni", null, "mgage", null, "ligtningEffect", null,
                "effectGos", null, "axeEffect", axe, "targetEffect", Effect(content, "WizardTarget"),
                "questionSprite", Resources.Load<Sprite>("question"), "icon", Resources.Load<Sprite>("wizard"));
            Body(wizard, "mbdAni");
            Gage(wizard);
            Bolt(wizard);

            MyBigChangeContentWizard bigWizard = Piece<MyBigChangeContentWizard>(content, "MyBigChangeContentWizard", "mbdAni", null, "mgage", null, "ligtningEffect", null,
                "axeEffect", axe, "carrierEffect", carrier, "questionSprite", Resources.Load<Sprite>("question"),
                "icon", Resources.Load<Sprite>("bigWizard"));
            Body(bigWizard, "mbdAni");
            Gage(bigWizard);
            Bolt(bigWizard);

            MyGeneratorExtendedEffect preview = Builder.Prefab<MyGeneratorExtendedEffect>("MyGeneratorExtendedEffect");
            preview.offsetDistace = new FloatRange(0.5f, 1f);
            preview.offsetAngle = new FloatRange(-30f, 30f);
            Register(content, preview);
            assistant.randomBlockInfo = new List<MyLayerImageInfo> { Layers("randomBox", 4) };
            Piece<MyRandomBox>(content, "MyRandomBox", "destroyEffect", Burst("RandomBoxBreak"), "layerDownEffect", Burst("RandomBoxLayerDown"),
                "rocketEffect", preview, "axeEffect", axe, "effectGos", null, "icon", Resources.Load<Sprite>("randomBox"));

            Piece<MyCoinChip>(content, "MyCoinChip");
        }

        // The icon of the piece that a block shows (its transforms are set when it wakes).
        static void Icon(Component block, string field) {
            Builder.Set(block, field, Builder.Make<MySlotGeneratorIcon>(block.transform, field, "transform", null, "spriteTrans", null));
        }

        // A wizard's lightning, off until it fires (its end point is set when the wizard wakes).
        static void Bolt(Component wizard) {
            LightningBoltPrefabScript bolt = Builder.Make<LightningBoltPrefabScript>(wizard.transform, "ligtningEffect", "Destination", null);
            bolt.enabled = false;
            Builder.Set(wizard, "ligtningEffect", bolt);
        }

        static IEffect Effect(Content content, string name) {
            ParticleEffect effect = Builder.Prefab<ParticleEffect>(name);
            Register(content, effect);
            return effect;
        }

        // A sprite of each colour (named after it: eggReactorRed...).
        static SetSpriteColor Paint(Transform parent, string sprite) {
            return Builder.Make<SetSpriteColor>(parent, sprite, "action", SetSpriteColor.Action.ChangeSprite,
                "nonColoredBodyPrefab", null, "defaultMaskAction", null,
                "sprites", ItemColorUtils.physicalColors.Select(c => new SetSpriteColor.SpriteInfo { color = c, sprite = Resources.Load<Sprite>(sprite + c) }).ToList());
        }
    }
}
