/*
 * Holds the height, width, silhouette flag and URL of a photo.
 */
using UnityEngine;

public class FB_PhotoResponse
{
	public int height { get; set; }
	public int width { get; set; }
	public bool is_silhouette { get; set; }
	public string url { get; set; }
}
