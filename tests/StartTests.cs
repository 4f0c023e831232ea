/*
 * Replays the README's indented command lines through GameRun and checks the logged win, the
 * ending image and the quit request, then starts a second run on the first run's data path and
 * checks that Level2 shows with full color.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
    [Fact]
    public void ReadmeSessionPlaysLevel1ToItsWin()
    {
        var readme = File.ReadAllText(Path.Combine(Root(), "README.md"));
        // Keeps only lines indented by four spaces that begin with a known command word.
        var lines = Regex.Matches(readme, "^    (call|wait|down|up|enter|show|quit).*$", RegexOptions.Multiline).Select(m => m.Value.Trim()).ToArray();
        var run = new GameRun().Lines(lines);
        Assert.True(run.Logged("胜利"));
        Assert.Contains("结局图 sprite=结局1", run.Output.ToString());
        Assert.True(UnityEngine.Host.QuitRequested);
        var again = new GameRun(run.DataPath).Lines("call GameSceneManager GameSceneManager.ShowSelectPanel", "show UICanvas/SelectPanel/Levels/Level2");
        Assert.Contains("Level2 color=(1,1,1,1)", again.Output.ToString());
    }

    static string Root()
    {
        var dir = Directory.GetCurrentDirectory();
        while (!File.Exists(Path.Combine(dir, "README.md"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}
