// Stand-in for the game's HTTP server.
namespace GameServer { public class Server { } }
