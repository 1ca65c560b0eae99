// Replacement for the match-3 framework's FacebookMode: the state of the player's social log-in.
namespace Yurowm.GameCore {
    public enum FacebookMode {
        Off,        // a guest: not logged in
        Offline,    // the log-in needs the internet, which is out of reach
        Processing, // logging in
        Online,     // logged in
        Disabled    // the Facebook SDK did not start
    }
}
