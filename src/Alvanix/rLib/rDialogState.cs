using System;

namespace Alvanix.rLib
{
	public enum rDialogState
	{
		/// <summary>Not open.</summary>
		Sleeping,
		/// <summary>Open, waiting for the user.</summary>
		Active,
		/// <summary>Closed by the user: Result and Text hold the answer.</summary>
		Completed,
	}
}
