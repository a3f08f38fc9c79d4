/*
 * Contract for drawing a character through a Bae: setters for its position, offset and visibility,
 * and calls that choose the animation and the Direction it faces.
 */
using System;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
	/// <summary>
	/// Draws a character through its Bae (CharacterRenderer).
	/// </summary>
	public interface ICharacterRenderer : rIRenderer, IDisposable
	{
		Bae Bae { get; set; }
		AnimationID Animation { get; }
		bool IsVisible { set; }
		rVector2 DeltaPosition { set; }

		void SetPosition(rVector2 pos);
		void SetCostume();
		void Wait(Direction dir);
		void Move(Direction dir);
		void UseItem(Direction dir);
		void BattleWait();
		void Die();
		void Anime(AnimationID anime, Direction dir);
	}
}
