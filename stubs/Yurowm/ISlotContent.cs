// Replacement for the match-3 framework's ISlotContent: anything that sits in a slot (chip, block,
// modifier). A hit takes a layer off layered content or destroys it; destroying runs the content's
// own Destroying(), leaves the slot and goes back to the pool.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class ISlotContent : ILiveContent {
        // Effects and pieces that hold gravity back while they play.
        public static List<object> gravityLockers = new List<object>();

        static ISlotContent() {
            EngineLoop.onReset += () => gravityLockers.Clear();
        }

        Slot _slot;
        public Slot slot {
            get { return _slot; }
            set { _slot = value; }
        }

        [System.NonSerialized] public HitContext context;
        [System.NonSerialized] public bool destroying;
        [System.NonSerialized] public bool isActiveContent = true;
        public IEffect destroyingEffect;
        public ContentSound sound;
        public ContentAnimator animator;

        static int birthCounter;
        public int birthDate { get; set; }

        public IDestroyable destroyable { get { return this as IDestroyable; } }

        public override void Initialize() {
            destroying = false;
            isActiveContent = true;
            context = null;
            birthDate = ++birthCounter;
            if (!sound) sound = GetComponent<ContentSound>();
            if (!animator) animator = GetComponent<ContentAnimator>();
            if (animator) animator.Play("Awake");
        }

        public override void OnKill() {
            // A piece that rides on this one (parented to it) and is still on the board stays in its slot.
            foreach (ISlotContent rider in GetComponentsInChildren<ISlotContent>(true))
                if (rider != this && rider.isAlive && rider.slot) rider.transform.SetParent(rider.slot.transform, true);
            if (_slot) _slot.DetachContent(this);
            // A big object leaves every slot that it covers.
            if (this is IBigObject) foreach (Slot s in Slot.all.Values.ToList()) if (s) s.DetachContent(this);
            _slot = null;
            gravityLockers.Remove(this);
        }

        protected virtual void OnDestroy() {
            gravityLockers.Remove(this);
            if (_slot) _slot.DetachContent(this);
        }

        // Puts the content into a slot (the slot keeps it as its chip, block or modifier).
        public void Setup(Slot slot) {
            if (_slot && _slot != slot) _slot.DetachContent(this);
            if (slot) slot.AttachContent(this);
            else _slot = null;
        }

        // The score the hit earns. Layered content loses a layer and handles its own end; other
        // content is destroyed.
        public virtual int Hit(HitContext context, bool isForceDestroy = false) {
            if (destroying || !isActiveContent) return 0;
            this.context = context;
            if (!isForceDestroy && this is ILayered layered && layered.layer > 0) {
                int reward = destroyable != null ? (layered.layer > 1 ? destroyable.destroyLayerReward : destroyable.destroyReward) : 0;
                layered.OnChangeLayer(layered.layer - 1);
                return reward;
            }
            MyDestroy();
            return destroyable != null ? destroyable.destroyReward : 0;
        }

        public void MyDestroy() {
            if (destroying || !this) return;
            destroying = true;
            Project.onSlotContentPrepareToDestroy.Invoke(this);
            // A piece that a match takes counts for the squad's team when it has the team's colour.
            if (this is IColored matched && context != null && context.reason == HitReason.Matching) SquadManager.main.AddScore(matched);
            // A coloured chip that a match takes hits the pieces beside it that such matches break.
            if (this is IColored && context != null && context.reason == HitReason.Matching && _slot)
                foreach (Slot near in _slot.nearStraightSlot.Values)
                    if (near && near.Content().Any(c => c is INearMatchHit)) near.HitAndScore(context);
            if (gameObject.activeInHierarchy) StartCoroutine(DestroyingRoutine());
            else Kill();
        }

        IEnumerator DestroyingRoutine() {
            if (destroyable != null) {
                IEnumerator d = destroyable.Destroying();
                if (d != null) yield return StartCoroutine(d);
            }
            JustDestroyEffect();
            if (_slot) _slot.DetachContent(this);
            Kill();
        }

        // The destroying effect alone, at the content's place.
        public void JustDestroyEffect() {
            if (!destroyingEffect) return;
            IEffect effect = Content.Emit(destroyingEffect);
            if (!effect) return;
            effect.transform.position = transform.position;
            if (this is IColored colored) effect.Repaint(colored.color);
            effect.Play();
        }

        // Hides the content from the board: it stays out of play until it is killed.
        public void Hide() {
            isActiveContent = false;
            if (_slot) _slot.DetachContent(this);
            gameObject.SetActive(false);
            Kill();
        }

        public virtual Sprite GetContentIcon(ItemColor color) {
            SpriteRenderer r = GetComponentInChildren<SpriteRenderer>(true);
            return r ? r.sprite : null;
        }

        // The same kind of content: emitted from the same prefab, and of the same colour when coloured.
        public bool EqualContent(ISlotContent other) {
            if (!other) return false;
            ILiveContent a = original ? original : this;
            ILiveContent b = other.original ? other.original : other;
            if (a != b && a.name != b.name) return false;
            if (this is IColored ca && other is IColored cb && ItemColorUtils.IsPhysicalColor(ca.color) && ItemColorUtils.IsPhysicalColor(cb.color))
                return ca.color == cb.color;
            return true;
        }

        public virtual bool IsTotalHitable() {
            return isActiveContent && !destroying && !(this is IMyExceptTotalExplosion);
        }

        public virtual IEnumerator GetAnimationNames() {
            yield return "Awake";
        }

        public virtual IEnumerator GetSoundNames() {
            yield break;
        }

        public virtual void Serialize(XElement xContent) { }

        public virtual void Deserialize(XElement xContent, SlotContent slotContent) { }
    }
}
