// Replacement for the match-3 framework's JustDestroyOnExplosion: the kind of content that goes off
// when it is destroyed (every bomb is one), which pieces that swap content leave in place.
namespace Yurowm.GameCore {
    public interface JustDestroyOnExplosion { }
}
