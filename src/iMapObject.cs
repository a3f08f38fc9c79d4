using System;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// A thing on a map tile: character, item, trap, event or image.
	/// </summary>
	public interface iMapObject : rIActor, IDisposable
	{
		ObjectType Type { get; }
		int ID { get; }
		bool IsValid { get; set; }
		bool IsMove { get; }
		TilePos Pos { get; }
		Direction Dir { get; }
		rVector2 RenderPos { get; }
		rIRenderer Renderer { get; }

		void SetPosition(TilePos pos);
		void SetDirection(Direction dir);
		void Move(TilePos pos, float speed);
	}
}
