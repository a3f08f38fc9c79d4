// Stand-in for the Twitter sign-in service (not part of the PSM SDK): it refuses every sign-in, so no tweet is posted.
using System;

namespace Twitter
{
	public static class SignInService
	{
		/// <summary>
		/// Signs in with the player's access token and secret (empty: none yet) and posts the text and
		/// image as a tweet. Returns null once posted, else why it was not.
		/// </summary>
		public static string Tweet(string accessToken, string accessTokenSecret, string text, byte[] image)
		{
			return "Could not sign in to Twitter.";
		}
	}
}
