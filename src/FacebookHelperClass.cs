using PlayFab.Json;

/// <summary>
/// Reads Facebook Graph answers.
/// </summary>
public static class FacebookHelperClass
{
	private class PictureResponse
	{
		public FB_PhotoResponse data { get; set; }
	}

	/// <summary>
	/// The picture url from a "picture?redirect=false" answer, or null.
	/// </summary>
	public static string DeserializePictureURLString(string rawJson)
	{
		PictureResponse response = JsonWrapper.DeserializeObject<PictureResponse>(rawJson);
		if (response == null || response.data == null)
		{
			return null;
		}
		return response.data.url;
	}
}
