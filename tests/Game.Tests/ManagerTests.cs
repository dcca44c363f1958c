/*
 * Tests the audio manager, the object that carries the managers across level loads, the tool
 * manager's shake and press tweens, and the relays that pass collider and visibility callbacks to
 * subscribers. Each test starts on a fresh scene from Scene and reads played sounds from its
 * Sounds record.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The managers and event helpers that the rest of the game goes through.</summary>
public class ManagerTests : Scene
{
	[Fact]
	public void Audio_play_reuses_the_name_source_mult_play_layers_copies_and_stop_stops_all()
	{
		// The clip is looked up with an "Audio/" prefix, which the Scene base strips before
		// recording the name in Sounds.
		AudioSource first = App.MgrAudio.Play("engine_loop", true, 0.5f, 1.2f);
		Assert.Equal("Audio/engine_loop", first.clip.name);
		Assert.True(first.isPlaying && first.loop);
		Assert.Equal(0.5f, first.volume);
		Assert.Equal(1.2f, first.pitch);
		// A second Play of the same name returns the existing source rather than a new one, and
		// the default arguments turn looping back off.
		Assert.Same(first, App.MgrAudio.Play("engine_loop"));
		Assert.False(first.loop);

		// MultPlay adds a second source for the same clip instead of reusing the one from Play, so
		// two sources play together.
		App.MgrAudio.MultPlay("engine_loop", 0.3f);
		AudioSource[] all = App.MgrAudio.GetComponentsInChildren<AudioSource>();
		Assert.Equal(2, all.Length);
		Assert.All(all, s => Assert.True(s.isPlaying));

		// Stop by name halts every source holding that clip, both the reused one and the MultPlay
		// copy.
		App.MgrAudio.Stop("engine_loop");
		Assert.All(all, s => Assert.False(s.isPlaying));
		// Once the sources are stopped, MultPlay reuses an idle one, so the count stays at two.
		App.MgrAudio.MultPlay("engine_loop");
		Assert.Equal(2, App.MgrAudio.GetComponentsInChildren<AudioSource>().Length);

		// The pick is random, so only membership of the last recorded sound is checked.
		App.MgrAudio.RandomPlay(new[] { "brake_1", "brake_2" });
		Assert.Contains(Sounds[Sounds.Count - 1], new[] { "brake_1", "brake_2" });
	}

	[Fact]
	public void App_managers_live_on_one_object_that_survives_level_loads()
	{
		MgrAudio audio = App.MgrAudio;
		Make("Level object");
		// Loading a level removes objects the test created, such as "Level object", but keeps the
		// managers' object.
		Application.LoadLevel("E_01");
		Assert.Same(audio, App.MgrAudio);
		// Both managers sit on one shared gameObject.
		Assert.Same(audio.gameObject, App.MgrTool.gameObject);
		Assert.Null(GameObject.Find("Level object"));
	}

	[Fact]
	public void Tool_shake_wobbles_and_comes_back_and_press_grows_and_shrinks_back()
	{
		GameObject button = Make("Button");
		button.transform.localScale = new Vector3(2f, 2f, 1f);
		// The 0.1 argument holds the shake back: at exactly 0.1 s the z angle is still 0, at 0.16
		// s it has moved, and by 0.46 s it is back to 0 within three decimals.
		App.MgrTool.TweenShake(button, 0.1f);
		Host.Run(0.1f);
		Assert.Equal(0f, button.transform.localEulerAngles.z);
		Host.Run(0.06f);
		Assert.NotEqual(0f, button.transform.localEulerAngles.z);
		Host.Run(0.3f);
		Assert.Equal(0f, button.transform.localEulerAngles.z, 3);

		// At the peak each axis is scaled by 1.5, so 2 becomes 3 and 1 becomes 1.5; by 0.48 s the
		// scale is back to (2, 2, 1) within 1e-3.
		App.MgrTool.TweenPress(button, 0.4f, 1.5f);
		Host.Run(0.18f);
		Assert.InRange(button.transform.localScale.x, 2.9f, 3f);
		Assert.InRange(button.transform.localScale.z, 1.45f, 1.5f);
		Host.Run(0.3f);
		Near(new Vector3(2f, 2f, 1f), button.transform.localScale);
	}

	[Fact]
	public void Collider_and_visible_events_reach_every_handler_with_their_own_object()
	{
		GameObject trigger = Make("Trigger");
		Collider2D other = Make("Car").AddComponent<BoxCollider2D>();
		Collision2D hit = new Collision2D(other);
		List<string> got = new List<string>();
		// Get returns the relay already on the object, as the next line checks.
		Collider2DEvent e = Collider2DEvent.Get(trigger);
		Assert.Same(e, Collider2DEvent.Get(trigger));
		// Handlers receive the relay's own object ("Trigger") and the other collider ("Car"), and
		// two handlers on one event run in the order they were added.
		e.Event_TriggerEnter2D += (go, c) => got.Add("enter1 " + go.name + " " + c.name);
		e.Event_TriggerEnter2D += (go, c) => got.Add("enter2");
		e.Event_TriggerStay2D += (go, c) => got.Add("stay");
		e.Event_TriggerExit2D += (go, c) => got.Add("exit");
		e.Event_ColliderEnter2D += (go, c) => got.Add("hit " + c.gameObject.name);
		e.Event_ColliderExit2D += (go, c) => got.Add("part");
		VisibleEvent v = VisibleEvent.Get(trigger);
		v.Event_BecameVisible += () => got.Add("seen");
		v.Event_BecameInvisible += () => got.Add("hidden");

		// SendMessage plays the engine callbacks, so the order of got follows the order of these
		// messages.
		trigger.SendMessage("OnTriggerEnter2D", other);
		trigger.SendMessage("OnTriggerStay2D", other);
		trigger.SendMessage("OnTriggerExit2D", other);
		trigger.SendMessage("OnCollisionEnter2D", hit);
		trigger.SendMessage("OnCollisionExit2D", hit);
		trigger.SendMessage("OnBecameVisible");
		trigger.SendMessage("OnBecameInvisible");

		Assert.Equal(new[] { "enter1 Trigger Car", "enter2", "stay", "exit", "hit Car", "part", "seen", "hidden" }, got);
	}
}
