// Stand-in for the GameSparks SDK (the game's server). The request types come with the jobs that
// send them.
namespace GameSparks.Api.Requests { }
