// Stand-in for Everyplay (screen recording, a device service). Recording is supported; Start /
// Stop / Pause / ResumeRecording keep the state IsRecording() and IsPaused() report (a paused
// recording is not "recording"); SetMetadata keeps its values in Metadata; PlayLastRecording and
// ShowWithPath are said on the console. Nothing is captured.
// Host hooks: Everyplay.RaiseReadyForRecording(bool enabled) raises ReadyForRecording (the device
// telling that recording is ready); Everyplay.Metadata and Everyplay.Recordings (recordings made)
// can be read. Cleared on UnityEngine.Engine.Resetting.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public static event Action<bool> ReadyForRecording;
	public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();
	public static int Recordings;
	static bool recording, paused;

	static Everyplay()
	{
		Engine.Resetting += () =>
		{
			ReadyForRecording = null;
			Metadata.Clear();
			Recordings = 0;
			recording = paused = false;
		};
	}

	public static bool IsSupported() { return true; }
	public static bool IsRecordingSupported() { return true; }
	public static bool IsRecording() { return recording; }
	public static bool IsPaused() { return paused; }

	public static void StartRecording()
	{
		recording = true;
		paused = false;
		Metadata.Clear();
	}

	public static void StopRecording()
	{
		if (recording || paused)
		{
			Recordings++;
		}
		recording = paused = false;
	}

	public static void PauseRecording()
	{
		if (recording)
		{
			recording = false;
			paused = true;
		}
	}

	public static void ResumeRecording()
	{
		if (paused)
		{
			paused = false;
			recording = true;
		}
	}

	public static void SetMetadata(string key, object value) { Metadata[key] = value; }

	public static void PlayLastRecording()
	{
		Debug.Log(Recordings > 0 ? "Everyplay: playing the last recording" : "Everyplay: no recording to play");
	}

	public static void ShowWithPath(string path) { Debug.Log("Everyplay: showing \"" + path + "\""); }

	public static void RaiseReadyForRecording(bool enabled)
	{
		if (ReadyForRecording != null)
		{
			ReadyForRecording(enabled);
		}
	}
}
