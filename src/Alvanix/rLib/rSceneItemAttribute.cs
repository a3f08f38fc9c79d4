/*
 * Marks a scene class with its scene number, taking any value Convert.ToInt32 turns into an int.
 */
using System;

namespace Alvanix.rLib
{
	/// <summary>
	/// シーンクラスにシーン番号を付ける属性
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class rSceneItemAttribute : Attribute
	{
		public int SceneNo { get; private set; }

		public rSceneItemAttribute(object sceneNo)
		{
			SceneNo = Convert.ToInt32(sceneNo);
		}
	}
}
