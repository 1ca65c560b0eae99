// The level goals and their pieces: the collection goals of the game (blocks, and coloured blocks by
// colour) whose pieces fly to their counter as a CollectionEffect; the ingredient with the two kinds
// of exit (the framework's holder and the game's); the flood level's goal with its life buoy.
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

namespace Player {
    public static partial class Pieces {
        static partial void BuildGoals(Content content, MyGameAssistant assistant) {
            TargetCounter counter = Named<TargetCounter>(content, "TargetCounter");
            CollectionEffect effect = Node(Builder.Prefab<CollectionEffect>("CollectionEffect", "bodyTrans", null));
            Register(content, effect);

            ISlotContent block = Named<ISlotContent>(content, "MyDestroyableBlock");
            Register(content, Builder.Prefab<MyCollectionGoal>("MyCollectionGoal", "counter", counter, "collectionEffect", effect,
                "target", block, "targets", new List<ISlotContent> { block }));
            Register(content, Builder.Prefab<MyBlockColorCollectionGoal>("MyBlockColorCollectionGoal", "counter", counter,
                "collectionEffect", effect, "target", Named<ISlotContent>(content, "MyColorChangeBucket")));

            Piece<IngredientChip>(content, "IngredientChip");
            Piece<IngredientHolder>(content, "IngredientHolder");
            Piece<MyIngredientDestroyHolder>(content, "MyIngredientDestroyHolder");
            Register(content, Builder.Prefab<IngredientsGoal>("IngredientsGoal", "counter", counter));

            Piece<LifeBuoyChip>(content, "LifeBuoyChip");
            Register(content, Builder.Prefab<FloodGoal>("FloodGoal", "counter", counter));
        }
    }
}
