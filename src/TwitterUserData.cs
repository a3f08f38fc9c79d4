using System;
using System.IO;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// The player's Twitter sign-in, saved with UserData: the access token and its secret that
	/// the sign-in service gives, empty until then.
	/// </summary>
	public class TwitterUserData : Alvanix.rLib.rISerializable
	{
		public string AccessToken { get; private set; }
		public string AccessTokenSecret { get; private set; }

		public TwitterUserData()
		{
			AccessToken = "";
			AccessTokenSecret = "";
		}

		#region rISerializable メンバ

		public short Version { get; set; }

		public void Serialize(Stream dest)
		{
			Version = 0;
			rSerializer.Serialize(dest, this);
			rSerializer.Serialize(dest, new string[] { AccessToken, AccessTokenSecret });
		}

		public void Deserialize(Stream src)
		{
			rSerializer.Deserialize(src, this);
			string[] token = rSerializer.Deserialize(src, (string[])null);
			AccessToken = token[0];
			AccessTokenSecret = token[1];
		}

		#endregion
	}
}
