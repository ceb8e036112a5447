/*
 * These tests drive the game through PlayerRun with a script of frame-numbered commands such as
 * tap, drag, key and dump, each run against a fresh data folder. PlayerRun.Screens splits the
 * output, and the tests index the pieces in the order of the script's dump lines, checking the
 * state name and the quoted strings and images on each screen. Expected texts come from Text, so
 * the tests follow the string tables.
 */
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The start of the game up to the main menu, run through the Player as a person would.
/// </summary>
public class StartJobTests
{
	/// <summary>
	/// The text of a row of a string table, read with the game's own CSV reader.
	/// </summary>
	public static string Text(int id, string table = "string_table.csv")
	{
		// The table is read from Resources/Data under the repository root.
		string path = Path.Combine(PlayerRun.RepoRoot(), "Resources", "Data", table);
		// The trailing comma keeps id 16 from matching a row such as 160. First throws if no row
		// starts with the id.
		string row = File.ReadLines(path).First(l => l.StartsWith(id + ","));
		// Field 0 holds the id, so field 2 is the returned text.
		return CsvReader.ParseCsvRow(row)[2];
	}

	[Fact]
	public void SplashScreensTimeOutIntoTheMainMenu()
	{
		// With no input, the dumps at frames 100, 400 and 720 land on the legal screen, Solronia
		// and the main menu in turn.
		string output = PlayerRun.Run("100 dump\n400 dump\n720 dump\n", PlayerRun.NewDataFolder(), "--frames", "721");
		string[] screens = PlayerRun.Screens(output);
		Assert.Contains("state GameState_LegalScreen", screens[0]);
		// The quotes make the check match the whole quoted text in the dump, not just part of it.
		Assert.Contains("\"" + Text(16) + "\"", screens[0]);
		Assert.Contains("\"bririnia_logo\"", screens[0]);
		Assert.Contains("\"lanromex_logo\"", screens[0]);
		Assert.Contains("state GameState_Solronia", screens[1]);
		Assert.Contains("\"Solronia\"", screens[1]);
		Assert.Contains("state GameState_MainMenu", screens[2]);
		foreach (string button in new[] { "button_sp", "button_op", "button_go" })
		{
			Assert.Contains("\"" + button + "\"", screens[2]);
		}
		Assert.Contains("\"" + Text(108).ToUpper() + "\"", screens[2]);
		Assert.Contains("\"" + Text(111) + "\"", screens[2]);
		Assert.Contains("\"colin_logo\"", screens[2]);
		// A fresh data folder is expected to show 0% after this text.
		Assert.Contains("\"" + Text(255) + " 0%\"", screens[2]);
	}

	[Fact]
	public void TapsSkipTheSplashScreens()
	{
		string output = PlayerRun.Run("100 tap 500 400\n120 dump\n160 tap 500 400\n240 dump\n", PlayerRun.NewDataFolder(), "--frames", "241");
		string[] screens = PlayerRun.Screens(output);
		Assert.Contains("state GameState_Solronia", screens[0]);
		Assert.Contains("state GameState_MainMenu", screens[1]);
	}

	[Fact]
	public void LowMemoryShowsTheCantPlayNoticeUntilATap()
	{
		// With --memory 256, dumps at both 60 and 400 show the notice, so it does not time out.
		// Only the tap at 410 moves on to the legal screen.
		string output = PlayerRun.Run("60 dump\n400 dump\n410 tap 500 400\n450 dump\n", PlayerRun.NewDataFolder(), "--frames", "451", "--memory", "256");
		string[] screens = PlayerRun.Screens(output);
		Assert.Contains("state GameState_YouCantPlayScreen", screens[0]);
		Assert.Contains("\"" + Text(554) + "\"", screens[0]);
		Assert.Contains("state GameState_YouCantPlayScreen", screens[1]);
		Assert.Contains("state GameState_LegalScreen", screens[2]);
	}

	[Fact]
	public void EscapeOnTheLegalScreenSavesOptionsAndGoesToTheMainMenu()
	{
		string data = PlayerRun.NewDataFolder();
		string output = PlayerRun.Run("60 key Escape\n140 dump\n", data, "--frames", "141");
		Assert.Contains("state GameState_MainMenu", PlayerRun.Screens(output)[0]);
		// This checks the whole output, so Solronia must never appear.
		Assert.DoesNotContain("GameState_Solronia", output);
		Assert.Contains("InputType", File.ReadAllText(Path.Combine(data, "persistent", "PlayerPrefs.txt")));
	}

	[Fact]
	public void MainMenuCarouselOpensTheSinglePlayerMenuAndBack()
	{
		// After two taps reach the menu, the drags flip the carousel and back. Each later tap and
		// Escape is followed by a dump. The final Escape on the main menu requests quit.
		string script = "100 tap 500 400\n160 tap 500 400\n"
			+ "250 drag 700 384 300 384 20\n330 dump\n"
			+ "340 drag 300 384 700 384 20\n420 dump\n"
			+ "430 tap 512 384\n510 dump\n"
			+ "520 tap Back\n600 dump\n"
			+ "610 tap 512 384\n690 key Escape\n770 dump\n"
			+ "780 key Escape\n";
		string output = PlayerRun.Run(script, PlayerRun.NewDataFolder(), "--frames", "900");
		string[] screens = PlayerRun.Screens(output);
		Assert.Contains("\"" + Text(109).ToUpper() + "\"", screens[0]);
		Assert.Contains("\"" + Text(112) + "\"", screens[0]);
		Assert.Contains("\"" + Text(108).ToUpper() + "\"", screens[1]);
		Assert.Contains("state GameState_SinglePlayer", screens[2]);
		foreach (string button in new[] { "button_ch", "button_sr", "button_ss" })
		{
			Assert.Contains("\"" + button + "\"", screens[2]);
		}
		Assert.Contains("state GameState_MainMenu", screens[3]);
		Assert.Contains("state GameState_MainMenu", screens[4]);
		Assert.Contains("[player] quit requested", output);
	}

	[Fact]
	public void LanguageChoosesTheStringTable()
	{
		string french = PlayerRun.Run("100 dump\n", PlayerRun.NewDataFolder(), "--frames", "101", "--language", "French");
		Assert.Contains("\"" + Text(16, "string_table_FRA.csv") + "\"", french);
		string japanese = PlayerRun.Run("100 dump\n", PlayerRun.NewDataFolder(), "--frames", "101", "--language", "Japanese");
		// A Japanese run is expected to show the default table's text.
		Assert.Contains("\"" + Text(16) + "\"", japanese);
	}
}
