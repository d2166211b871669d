/*
 * Drives the music manager through one-shot clips, loops joined in step with the main track, the
 * crossfade to the party loop, and fades on the effects source. A name with no clip only logs a
 * warning.
 */
using UnityEngine;
using Xunit;

public class MusicTests : EngineTest
{
	[Fact]
	public void NamedClipsPlayLoopsJoinInStepThePartyLoopFadesInAndSourcesFade()
	{
		MusicManager music = Level.MakeMusic();
		EngineHost.Run(1.25f);
		Assert.True(music.audioSource.isPlaying);
		music.PlayClip("bear_tap");
		music.PlayClip("nothing");
		// The 0.5 delay holds this shot back: it is missing now and appears in the log after the
		// next half second.
		music.PlayClip("duck_tap", 1, .5f);
		Assert.Contains("PlayOneShot bear_tap", EngineHost.Logs);
		Assert.Contains("Warning: MusicManager: no clip named nothing", EngineHost.Logs);
		Assert.DoesNotContain("PlayOneShot duck_tap", EngineHost.Logs);

		music.AddClipToMusic("duck_song_full", null);
		// The fourth audio source on the manager is the loop just added. It starts at the main
		// track's time, so the two stay in step.
		AudioSource loop = music.GetComponents<AudioSource>()[3];
		Assert.Equal("duck_song_full", loop.clip.name);
		Assert.True(loop.loop && loop.isPlaying);
		Assert.NotEqual(0, loop.time);
		Assert.Equal(music.audioSource.time, loop.time, 3);
		EngineHost.Run(.5f);
		Assert.Contains("PlayOneShot duck_tap", EngineHost.Logs);

		music.FadeToPartyLoop();
		EngineHost.Run(.5f);
		// Halfway through the crossfade both volumes are mid-range. After 1.1 s in total the party
		// loop is at full volume, the main track has stopped, and the joined loop follows the
		// party track's time.
		Assert.InRange(music.partyAudioSource.volume, .3f, .7f);
		Assert.InRange(music.audioSource.volume, .3f, .7f);
		EngineHost.Run(.6f);
		Assert.Equal(1, music.partyAudioSource.volume);
		Assert.False(music.audioSource.isPlaying);
		Assert.Equal(music.partyAudioSource.time, loop.time, 3);

		// A newer fade of the same source takes over; joined loops follow the effects' volume.
		music.FadeAudioTo(music.sfxAudioSource, 0, 1);
		EngineHost.Run(.5f);
		music.FadeAudioTo(music.sfxAudioSource, .6f, .25f);
		EngineHost.Run(1);
		Assert.Equal(.6f, music.sfxAudioSource.volume);
		Assert.Equal(.6f, loop.volume);
		Assert.Empty(EngineHost.Errors);
	}
}
