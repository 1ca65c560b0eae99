/*
 * Drives the start page through scripted Run sessions and checks the screen dumps and run.log that
 * come back. VersionServer answers on loopback with whatever body it holds, and run.settings
 * points the game at it or at canned log-in and internet states. Each Play call returns one string
 * per "screen" command it contains, indexed from 0, so screens are renumbered after every call.
 * Within one test, settings, server body or profile changes made between Play calls shape only the
 * steps played after them.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

public class StartPageTests {
    // Serves the version file on this machine, on a thread of its own.
    sealed class VersionServer : IDisposable {
        /// <summary>
        /// Port 0 lets the system choose a free port; the real port is read back from LocalEndpoint
        /// to build url.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly string url;
        /// <summary>
        /// Left writable because the accept loop reads this.body again for every connection, so a
        /// test can change the reply for the next request.
        /// </summary>
        public string body;

        public VersionServer(string body) {
            this.body = body;
            listener.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint) listener.LocalEndpoint).Port + "/version.txt";
            new Thread(() => {
                try {
                    while (true)
                        using (TcpClient client = listener.AcceptTcpClient())
                        using (NetworkStream stream = client.GetStream()) {
                            // A single read of up to 4096 bytes whose content is ignored: every
                            // request gets the same reply, whatever its path.
                            stream.Read(new byte[4096], 0, 4096);
                            byte[] content = Encoding.UTF8.GetBytes(this.body);
                            // Content-Length plus Connection: close lets the client read exactly
                            // the body; the using blocks then close the connection after one
                            // reply.
                            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                            stream.Write(head, 0, head.Length);
                            stream.Write(content, 0, content.Length);
                        }
                } catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { listener.Stop(); }
    }

    [Fact]
    public void NewerVersionAsksToUpdate() {
        using (VersionServer server = new VersionServer("ver~5 must~false"))
        using (Run run = new Run()) {
            run.settings["GAME_VERSION_URL"] = server.url;
            // With must~false the question offers "Later", and answer1 closes it and shows the
            // log-in buttons.
            var screens = run.Play("tap confirmBtn", "wait 2", "screen", "tap answer1", "wait 1", "screen");
            Assert.Contains("label: \"Later\"", screens[0]);
            Assert.DoesNotContain("justPlayBtn", screens[0]);
            Assert.DoesNotContain("QuestionWindow", screens[1]);
            Assert.Contains("justPlayBtn: [button]", screens[1]);

            // answer0 opens the store page without quitting.
            run.Play("wait 2", "tap answer0", "wait 1");
            Assert.Contains("Application.OpenURL https://play.google.com/store/apps/details?id=com.example.match3", run.log);
            Assert.DoesNotContain("Application.Quit", run.log);

            // A forced update changes answer1 into "Quit game", which quits.
            server.body = "ver~5 must~true";
            screens = run.Play("wait 2", "screen", "tap answer1", "wait 1");
            Assert.Contains("label: \"Quit game\"", screens[0]);
            Assert.Contains("Application.Quit", run.log);

            // With the internet off the version check never shows the question, though the server
            // still asks for a forced update.
            run.settings["GAME_INTERNET"] = "off";
            screens = run.Play("wait 2", "screen");
            Assert.DoesNotContain("QuestionWindow", screens[0]);
            Assert.Contains("justPlayBtn: [button]", screens[0]);
        }
    }

    [Fact]
    public void LoadingMovesTheBarThenOpensTheLaunchMenu() {
        using (Run run = new Run()) {
            var screens = run.Play("tap confirmBtn", "wait 0.2", "screen", "wait 0.05", "screen", "wait 1", "screen");
            Assert.Contains("page LaunchMenu", screens[2]);
            Assert.Contains("processLbl: \"Complete 100%\"", screens[2]);
            // Two screens 0.05 s apart must show different percentages, so the bar moves during
            // loading, not just at its end.
            Assert.NotEqual(Percent(screens[0]), Percent(screens[1]));
            Assert.True(Percent(screens[0]) < Percent(screens[2]));
        }
    }

    /// <summary>
    /// Takes the label text up to '%', then the digits after its last lowercase letter or space:
    /// "Complete 100%" gives "Complete 100", the last space is at index 8, so the result is 100.
    /// </summary>
    static int Percent(string screen) {
        string label = screen.Substring(screen.IndexOf("processLbl: \"") + 13);
        label = label.Substring(0, label.IndexOf('%'));
        return int.Parse(label.Substring(label.LastIndexOfAny("abcdefghijklmnopqrstuvwxyz ".ToCharArray()) + 1));
    }

    [Fact]
    public void GuestPlayFacebookLoginAndLogout() {
        using (Run run = new Run()) {
            var screens = run.Play("tap confirmBtn", "wait 1", "tap facebookLoginBtn", "screen", "tap justPlayBtn", "wait 0.5", "screen",
                "tap logoutBtn", "screen", "tap confirmLogoutBtn", "wait 0.5", "screen");
            Assert.Contains("Facebook log-in failed: cancelled", run.log);
            Assert.Contains("facebookLoginBtn: [button]", screens[0]);
            Assert.Contains("page LevelList", screens[1]);
            Assert.DoesNotContain("InitalPage", screens[1]);
            Assert.Contains("confirmLogoutBtn", screens[2]);
            Assert.DoesNotContain("LogoutConfirm", screens[3]);

            // A saved auto-login flag logs in at the start, without the buttons.
            run.EditProfile(user => user["values"]["AutoLogin"] = "1");
            // Cleared so the next check sees only the log-in started by the saved flag.
            run.log = "";
            screens = run.Play("wait 2", "screen");
            Assert.Contains("Facebook log-in failed: cancelled", run.log);
            Assert.Contains("justPlayBtn: [button]", screens[0]);

            // Already signed in, the log-in button goes on to the map, and so does back from it. After a
            // log-out Facebook asks again, and back offers the buttons.
            run.settings["GAME_FACEBOOK"] = "signed-in";
            run.log = "";
            screens = run.Play("wait 2", "tap facebookLoginBtn", "wait 1", "tap backBtn", "wait 1", "screen",
                "tap logoutBtn", "tap confirmLogoutBtn", "wait 0.5", "tap inviteBtn", "wait 0.5", "tap requestTab", "wait 0.5", "screen",
                "tap answer1", "tap closeBtn", "wait 0.5", "tap backBtn", "wait 1", "screen");
            Assert.Contains("page LevelList", screens[0]);
            Assert.Contains("Log in with Facebook to reach your friends?", screens[1]);
            // After logging out, the invite page asks to log in again instead of loading the
            // friend list.
            Assert.DoesNotContain("/me/friends", run.log);
            Assert.Contains("facebookLoginBtn: [button]", screens[2]);
        }
    }

    [Fact]
    public void BackKeyGoesBackAPageOrPressesTheLastBackButton() {
        using (Run run = new Run()) {
            var screens = run.Play("tap confirmBtn", "wait 1", "tap justPlayBtn", "key escape", "wait 0.5", "screen",
                "tap logoutBtn", "key escape", "screen", "key escape", "wait 0.5", "screen");
            Assert.Contains("page LevelList", screens[0]);
            Assert.DoesNotContain("LogoutConfirm", screens[1]);
            Assert.Contains("page LevelList", screens[1]);
            Assert.Contains("page LaunchMenu", screens[2]);

            // With three back buttons on (the map's, the level popup's, the confirmation's), one press closes one thing.
            screens = run.Play("tap confirmBtn", "wait 1", "tap justPlayBtn", "wait 1", "tap 1", "wait 1", "tap logoutBtn", "key escape", "wait 1", "screen");
            // Escape closed only the logout confirmation; the level popup stays open.
            Assert.DoesNotContain("LogoutConfirm", screens[0]);
            Assert.Contains("page LevelSelectedPopup", screens[0]);
        }
    }
}
