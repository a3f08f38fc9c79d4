/*
 * Draws a dungeon enemy with its battle animation set. The constructor finds the enemy's
 * battle-anime record and loads its texture and four battle animations through the "Dungeon"
 * resource tag. Move and Wait mirror the sprite for left-facing directions, and Dispose frees the
 * tag.
 */
using Alvanix;
using Alvanix.rLib;

namespace JaldaVel
{
	public class DungeonEnemyRenderer : CharacterRenderer
	{
		Data.Enemy _enemyData;
		protected Data.BattleCharaAnime _battleAnimeData;

		rResourceTag _resTag = new rResourceTag("Dungeon");

		public DungeonEnemyRenderer(CharacterBase c, Data.Enemy enemyData) : base(c)
		{
			_enemyData = enemyData;

			_battleAnimeData = _resTag.Get<rDatabase<Data.BattleCharaAnime>>("BattleCharaAnimeDB").GetData(
				(int)enemyData.Animation);

			// Field and battle drawing share this one texture.
			_fieldTexture = _resTag.Get<rTexture>((int)_battleAnimeData.Texture, "Common");
			_battleTexture = _fieldTexture;
			_fieldTexture.SetFilter(
				rTextureFilterMode.Linear, rTextureFilterMode.Linear, rTextureFilterMode.Linear);
			_battleTexture.SetFilter(
				rTextureFilterMode.Linear, rTextureFilterMode.Linear, rTextureFilterMode.Linear);

			_battleWaitData = _resTag.Get<BaeData>((int)_battleAnimeData.WaitAnime, "Common");
			_battleAttackData = _resTag.Get<BaeData>((int)_battleAnimeData.AttackAnime, "Common");
			_battleShootData = _resTag.Get<BaeData>((int)_battleAnimeData.ShootAnime, "Common");
			_battleDamageData = _resTag.Get<BaeData>((int)_battleAnimeData.DamageAnime, "Common");

			// Every walk and wait slot plays the battle wait animation.
			for(int i = 0; i < _walkData.Length; i++)
			{
				_walkData[i] = _battleWaitData;
			}

			for (int i = 0; i < _waitData.Length; i++)
			{
				_waitData[i] = _battleWaitData;
			}
		}

		public override void Dispose()
		{
			_resTag.Free();
			base.Dispose();
		}

		public override void SetCostume()
		{
		}

		public override void Move(Direction dir)
		{
			base.Move(dir);

			// Mirrored only for DownLeft, Left and UpLeft, so Right or Up leave FlipH false.
			Bae.FlipH = dir == Direction.DownLeft || dir == Direction.Left ||
				dir == Direction.UpLeft;
		}

		public override void Wait(Direction dir)
		{
			base.Wait(dir);

			Bae.FlipH = dir == Direction.DownLeft || dir == Direction.Left ||
				dir == Direction.UpLeft;
		}
	}
}
