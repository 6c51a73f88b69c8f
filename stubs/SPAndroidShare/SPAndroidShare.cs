// Stand-in for the native Android share helper SPAndroidShare: what is shared is recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public static class SPAndroidShare
{
	/// One share as sent to the system's share sheet.
	public class StubShare
	{
		public byte[] Image;
		public string Text;
	}

	/// Recorded for tests: every share, in order.
	public static readonly List<StubShare> StubShares = new List<StubShare>();

	public static void StubReset()
	{
		StubShares.Clear();
	}

	public static void ShareByteArray(byte[] image, string text, string subject)
	{
		Debug.Log("SPAndroidShare: " + text + " (" + image.Length + " bytes of image)");
		StubShares.Add(new StubShare { Image = image, Text = text });
	}
}
