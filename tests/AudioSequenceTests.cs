/*
 * Checks the demo's timing and schedule by building a fresh scene for each test, stepping the
 * player frame by frame, and asserting on object state and on captured log lines. Player, the
 * controller's beat fields and its events are static, so the tests share state. Each test
 * therefore starts with Scene, whose Load wipes the previous scene, and it must not run in
 * parallel with another. Log lines are read back from one StringWriter that all output is sent to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class AudioSequenceTests
{
    readonly StringWriter output = new StringWriter();

    // One class, so the tests run one after another, each on a new scene.
    AudioSequenceDriver Scene(int debug)
    {
        // Debug.Log writes to the console, so this redirect is what lets Lines and Count see the
        // logged lines.
        Console.SetOut(output);
        return Program.BuildScene(debug);
    }

    static void RunToBeat(float beat)
    {
        // The do-while steps at least one frame even when the target beat has already been
        // reached.
        do Player.Frame();
        while (AudioSequenceController.beatTime - AudioSequenceController.beatStartOffset < beat);
    }

    string[] Lines() => output.ToString().Split(Environment.NewLine);

    int Count(string line) => Lines().Count(l => l == line);

    [Fact]
    public void MusicPlaysAfterTheLeadIn()
    {
        var src = Scene(2).audioSequence.src;
        // The source must start within one frame of the one-second mark.
        Player.Run(1 - Player.step);
        Assert.False(src.isPlaying);
        Player.Run(2 * Player.step);
        Assert.True(src.isPlaying);
    }

    [Fact]
    public void EventsAndListenersGetTheirBeats()
    {
        Scene(2);
        var beats = new List<float>();
        var hits = new List<int>();
        var copies = 0;
        AudioSequenceController.RegisterEvent(0, beats.Add, 4, 4);
        AudioSequenceController.maxBeats = 3;
        AudioSequenceController.RegisterEvent(1, _ => copies++, 1);
        // Three copies are expected, so the limit of 3 set just before the second registration
        // applies to it even after maxBeats is raised again.
        AudioSequenceController.maxBeats = 500;
        Action<int> hit = hits.Add;
        AudioSequenceController.OnBeatHit += hit;
        RunToBeat(20);
        AudioSequenceController.OnBeatHit -= hit;

        Assert.Equal(new[] { 0, 4, 8, 12 }, beats.Select(Mathf.FloorToInt));
        Assert.Equal(3, copies);
        // The range runs from -2 to 20, so the listener sees 23 beats, two of them before beat 0.
        Assert.Equal(Enumerable.Range(-2, 23), hits);
    }

    [Fact]
    public void KeysSeekAndSkippedEventsFire()
    {
        var src = Scene(2).audioSequence.src;
        var fired = new List<float>();
        AudioSequenceController.RegisterEvent(0, _ => fired.Add(Player.time), 1);
        Player.Press(KeyCode.Z, 6);
        Player.Press(KeyCode.X, 8);
        Player.Press(KeyCode.L, 9);

        Player.Run(6);
        // At 6 s the Z press has just put the source back to 0, after beats 0 to 6 had fired once
        // each.
        Assert.Equal((0, 7), (src.time, fired.Count));
        Player.Run(2);
        // Beats 0 and 1 again after Z, then the 9 that X skipped, in its frame.
        Assert.Equal((7, 18, 9), (src.time, fired.Count, fired.Count(t => t == 8)));
        Player.Run(1);
        // The L press at 9 s moves the source to 80 s.
        Assert.Equal(80, src.time);
    }

    [Fact]
    public void FadeEndsAtZeroAfterItsTime()
    {
        var controller = Scene(2).audioSequence;
        Player.Run(2);
        controller.FadeAudio(4);
        // The stub fade lasts 4 / (1/64) = 256 frames, so the volume is still above zero one frame
        // before the end.
        Player.Run(4 - Player.step);
        Assert.True(controller.src.volume > 0);
        Player.Run(Player.step);
        Assert.Equal(0, controller.src.volume);
    }

    [Fact]
    public void ShowRunsTheSchedule()
    {
        var driver = Scene(0);
        RunToBeat(3);
        Assert.True(AudioSequenceDriver.predefinedArrays.Single(p => p.gameObject.activeSelf).name == "Slow Big Intro");
        Assert.False(driver.introText.activeSelf || driver.sphereThing.activeSelf || driver.shockwave.activeSelf);
        RunToBeat(99);
        Assert.True(driver.sphereThing.activeSelf && driver.shockwave.activeSelf);
        Assert.False(driver.textActivateAtEnd.activeSelf);
        RunToBeat(142);
        Assert.True(driver.textActivateAtEnd.activeSelf);
        // Runs the rest of the way to 96 s, past the clip's end and its fade.
        Player.Run(96 - Player.time);
        Assert.Equal(0, driver.audioSequence.src.volume);
    }

    [Theory]
    [InlineData(0, 1, 2, 5)]
    [InlineData(1, 6, 3, 0)]
    [InlineData(2, 0, 0, 0)]
    public void EachModeHasItsScheduleAndTheTracker(int debug, int introContinued, int restarts, int glitches)
    {
        Scene(debug);
        // This one frame starts the first scene's behaviours, so the rebuild shows whether their
        // beats leak into the second run.
        Player.Frame();
        // The reloaded scene's beats fire once.
        Scene(debug);
        RunToBeat(20);
        Assert.Equal((introContinued, restarts, glitches), (Count("IntroContinued shown"), Count("Ref 1 plays"), Count("Glitch")));
        // One label a beat; "Beat: 0" is the one before the first beat.
        Assert.Equal(21, Lines().Count(l => l.StartsWith("Beat: ") && l != "Beat: 0"));
    }

    [Fact]
    public void BKeyPrintsTheBeatTime()
    {
        Scene(2);
        Player.Press(KeyCode.B, 3);
        Player.Run(3);
        // The B press at 3 s should log the beat time, and that line is compared as formatted in
        // the current culture.
        Assert.Contains(AudioSequenceController.beatTime.ToString(), Lines());
    }

    [Fact]
    public void BeatCallsRunOnTheirBeat()
    {
        var driver = Scene(2);
        var animation = new GameObject("Anim").AddComponent<Animation>();
        animation.Play();
        // A beat call with an animation stops it at once and clears playAutomatically, and the
        // animation plays again on beat 2; a null animation logs "Animation was null" then.
        driver.Beat(2, animation);
        Assert.False(animation.isPlaying || animation.playAutomatically);
        driver.Beat(2, (Animation)null);
        var lights = new[] { "A", "B", "C" }.Select(n => new GameObject(n).AddComponent<Light>()).ToList();
        var color = new Color { r = 1 };
        var position = new Vector3 { y = 2 };
        driver.Beat(2, lights[0], color, position);
        driver.Beat(2, lights[1], color);
        driver.Beat(2, lights[2], position);
        var calls = new List<float>();
        driver.Beat(2, () => calls.Add(-1));
        driver.Beat(2, calls.Add);
        RunToBeat(2);

        Assert.True(animation.isPlaying && Count("Playing Anim") == 1 && Count("Animation was null") == 1);
        Assert.Equal((color, position, color, position), (lights[0].color, lights[0].transform.position, lights[1].color, lights[2].transform.position));
        Assert.Equal(-1, calls[0]);
        // The float overload receives the beat at which it ran, which lands within a frame or so
        // after beat 2.
        Assert.InRange(calls[1], 2, 2.1f);
    }
}
