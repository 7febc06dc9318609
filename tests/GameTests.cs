/*
 * Runs the game's scenes on the stub engine and checks what they leave behind. The constructor
 * clears PlayerPrefs, sends console output into a StringWriter and calls Host.Register. Play then
 * loads a scene, runs one frame and hands each text command to Host.Run. Results are read from
 * scene objects, from PlayerPrefs, from GUI.drawn, and from the captured log where the stub
 * AudioSource prints its Play and PlayOneShot lines. Parallel runs are off because Engine,
 * PlayerPrefs, Time and the console are static state that every test shares.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test for each thing the game does, then the rules they rest on, each on the host's own
// scenes, from deleted PlayerPrefs. Tiles x 3, 6, 9 and 12 are screen x 250, 400, 550 and 700.
public class GameTests {

	/// <summary>
	/// The writer grows over the whole test, so each Play or Run returns all output since the
	/// constructor, not only what the latest commands printed.
	/// </summary>
	private readonly StringWriter output = new StringWriter();

	public GameTests() {
		// PlayerPrefs.txt is rewritten as empty, so counters saved by an earlier test cannot
		// change which floor this one builds.
		PlayerPrefs.DeleteAll();
		Console.SetOut(output);
		Host.Register();
	}

	private string Play(string scene, params string[] commands) {
		Engine.Load(scene);
		// Start runs here, before any command, and GUI.drawn ends up holding this first frame's
		// OnGUI output, since Frame clears it just before sending OnGUI.
		Engine.Frame();
		return Run(commands);
	}

	private string Run(params string[] commands) {
		foreach (string command in commands)
			Host.Run(command);
		return output.ToString();
	}

	private static GameObject Find(string name) => GameObject.Find(name);

	private static Material MaterialOf(string name) => Find(name).GetComponent<Renderer>().material;

	private static string Drawn => string.Join("\n", GUI.drawn);

	[Fact]
	public void StartSetsTheFlagsAndBuildsTheFirstFloor() {
		// Load does not reset static render settings, so zero is set first to show that the
		// scene's own code set the fog.
		RenderSettings.fogStartDistance = 0;
		string played = Play("Main");
		Assert.Equal(1, PlayerPrefs.GetInt("isnum"));
		Assert.Equal(9, Find("S3").layer);
		Assert.NotNull(Find("S3").GetComponent<Chamber>());
		Assert.NotNull(Find("Person6"));
		Assert.Equal(13, Find("Goal").layer);
		Assert.InRange(RenderSettings.fogStartDistance, 0.4f, 0.8f);
		Assert.Contains("Label 1st FLOOR", Drawn);
		Assert.Contains("Label 1 / 60", Drawn);
		Assert.Contains("Play track01", played);
	}

	[Fact]
	public void ALaterStartReusesTheStoredLevel() {
		Play("Main");
		PlayerPrefs.SetInt("currentLevel", 3);
		// The second Play rebuilds the scene, so Start reads the stored 3, and the expected label
		// is one above it, just as an empty store reads 0 and shows 1st.
		Play("Main");
		Assert.Contains("Label 4th FLOOR", Drawn);
	}

	[Fact]
	public void StoryModeKeepsItsOwnCounter() {
		Play("Story");
		PlayerPrefs.SetInt("currentStoryLevel", 2);
		PlayerPrefs.SetInt("currentLevel", 5);
		Play("Story");
		Assert.Contains("Label 3rd FLOOR", Drawn);
	}

	[Fact]
	public void HoverMarksOnlyTheChamberUnderTheMouse() {
		string played = Play("Main", "move 250 450", "wait 0.1", "move 400 450");
		Assert.Equal("normalShader", MaterialOf("S3").shader.name);
		Assert.Equal("hoverShader", MaterialOf("S6").shader.name);
		Assert.Contains("PlayOneShot scale", played);
	}

	[Fact]
	public void AClickSwitchesTheChamberAndThePeopleInIt() {
		string played = Play("Main", "click 700 450");
		Assert.Equal(8, Find("S12").layer);
		Assert.Equal("MaterialA", MaterialOf("S12").name);
		Assert.Equal(8, Find("Person6").layer);
		Assert.Equal(1, Find("Game").GetComponent<Game>().turns);
		Assert.Contains("PlayOneShot switchSound", played);
	}

	[Fact]
	public void AClickOnAPersonTakesControlAndTheNextReleasesIt() {
		// While the person is held, the click on tile 9 leaves it at 9. Once released, the same
		// click turns it to (9-8+1)%3+8 = 10.
		Play("Main", "click 400 300", "click 550 450");
		Assert.Equal(9, Find("S9").layer);
		Run("click 550 450");
		Assert.Equal(10, Find("S9").layer);
	}

	[Fact]
	public void PeopleOfOneTypeWhoSeeEachOtherLoseTheFloor() {
		// The left click turns S12 from 10 to (10-8+1)%3+8 = 8, and the right click turns S9 from
		// 9 to (9-8+2)%3+8 = 8, so both chambers share type 8.
		Play("Main", "click 700 450", "rclick 550 450", "move 550 450");
		Assert.Equal(Vector3.one * 1.5f, Find("Person3").transform.localScale);
		Assert.Equal("personAlert", MaterialOf("Person6").name);
		Assert.Contains("Game Over.\nPlayOneShot gameover", Run("wait 1.1"));
		Assert.Equal(9, Find("S9").layer);
		Assert.Equal(10, Find("S12").layer);
		Assert.Equal(Vector3.one, Find("Person3").transform.localScale);
		Assert.Equal("personNormal", MaterialOf("Person6").name);
	}

	[Fact]
	public void PeopleWhoSeeTheGoalWalkInAndTheFloorIsWon() {
		string played = Play("Main", "rclick 250 450", "wait 1", "click 550 450", "rclick 400 450", "rclick 250 450", "wait 2");
		Assert.Contains("Left: 1\nPlayOneShot inGoalSound", played);
		Assert.Contains("Left: 0\nPlayOneShot win", played);
		Assert.Equal(1, PlayerPrefs.GetInt("currentLevel"));
		Assert.Contains("Label 2nd FLOOR", Drawn);
	}

	[Fact]
	public void NoFloorLeftGivesReplayWhichStartsOver() {
		Play("Main");
		PlayerPrefs.SetInt("currentLevel", 60);
		Play("Main");
		Assert.Contains("Button Replay", Drawn);
		PlayerPrefs.SetInt("currentStoryLevel", 2);
		Play("Story", "click 400 150");
		Assert.DoesNotContain("Button Replay", Drawn);
		Assert.Equal(2, PlayerPrefs.GetInt("currentStoryLevel"));
		Play("Main");
		// GUI y counts from the top, so the click at screen y 150 is tested at GUI y 600 - 150 =
		// 450.
		Run("click 400 150", "wait 0.1");
		Assert.Equal(0, PlayerPrefs.GetInt("currentLevel"));
		Assert.Contains("Label 1st FLOOR", Drawn);
	}

	[Fact]
	public void HoldingRDeletesTheSavedKeys() {
		Assert.Contains("delete", Play("Main", "key R"));
		Assert.Equal(0, PlayerPrefs.GetInt("num"));
	}

	[Fact]
	public void NoisePlaysOneOfTheNoiseClips() {
		// The stub Random is seeded, so each run picks the same clip, but any of the three is
		// accepted.
		Assert.Matches("PlayOneShot noise[123]", Play("Main", "wait 3"));
	}

	[Fact]
	public void LevelFivePlaysTheSecondTrack() {
		Play("Main");
		PlayerPrefs.SetInt("currentLevel", 5);
		Assert.Contains("Play track02", Play("Main"));
	}

	[Fact]
	public void PeopleTakeTheTypeOfTheirChamberAndWander() {
		Play("Main", "wait 1");
		Assert.Equal(10, Find("Person6").layer);
		Assert.NotEqual(new Vector3(12, 0.1f, 0), Find("Person6").transform.position);
	}

	[Fact]
	public void ConnectFourCameraShowsSixRows() {
		Play("ConnectFour");
		Assert.True(Camera.main.orthographic);
		Assert.Equal(4, Camera.main.orthographicSize);
	}

	[Fact]
	public void ARightClickRunsTheTypesBackAndWraps() {
		// S3 starts at 9 and goes to (9-8+2)%3+8 = 8. S6 starts at 8 and wraps to (8-8+2)%3+8 =
		// 10.
		Play("Main", "rclick 250 450", "rclick 400 450");
		Assert.Equal(8, Find("S3").layer);
		Assert.Equal(10, Find("S6").layer);
	}

	[Fact]
	public void APersonWhoseViewOfTheGoalIsCutStops() {
		string played = Play("Main", "rclick 250 450", "move 250 450", "click 250 450", "wait 1");
		Assert.DoesNotContain("in goal", played);
		Assert.True(Find("Person3").transform.position.x > 3);
	}

	[Fact]
	public void ReplayInStoryModeResetsOnlyTheStoryCounter() {
		Play("Story");
		PlayerPrefs.SetInt("currentStoryLevel", 60);
		PlayerPrefs.SetInt("currentLevel", 5);
		Play("Story", "click 400 150");
		Assert.Equal(0, PlayerPrefs.GetInt("currentStoryLevel"));
		Assert.Equal(5, PlayerPrefs.GetInt("currentLevel"));
	}
}
