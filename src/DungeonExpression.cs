using System;

namespace JaldaVel
{
	public static class DungeonExpression
	{
		/// <summary>
		/// 敵が与えるダメージ
		/// </summary>
		public static int EnemyAttack(int attack, int defense)
		{
			// Each point of defence keeps 15/16 of the damage, so 16 defence leaves about 36%.
			var damage = attack * Math.Pow(15.0 / 16, defense);
			// Next(112, 143) gives 112 to 143, a spread of 0.875x to about 1.12x; attack 100 at
			// defence 0 deals 87 to 111.
			return (int)(damage * GameMain.I.Random.Next(112, 143) / 128);
		}

		/// <summary>
		/// プレイヤーが与えるダメージ
		/// </summary>
		public static int PlayerAttack(int attack, int weapon, int strength, int defense)
		{
			// A combined weapon and strength of 8 adds nothing; attack 10 with weapon 4 and
			// strength 8 gives 12.5, which Math.Round takes to 12.
			int weaponPower = (int)Math.Round(attack + attack * (weapon + strength - 8) / 16f);
			var damage = weaponPower * Math.Pow(15.0 / 16, defense);
			return (int)(damage * GameMain.I.Random.Next(112, 143) / 128);
		}

		/// <summary>
		/// プレイヤーがボウで与えるダメージ
		/// </summary>
		public static int PlayerBowAttack(int attack, int bow, int strength, int defense)
		{
			// Unlike melee, strength does not enter the bow bonus and no 8 is subtracted.
			int weaponPower = (int)Math.Round(attack + attack * bow / 16f);
			var damage = weaponPower * Math.Pow(15.0 / 16, defense);
			return (int)(damage * GameMain.I.Random.Next(112, 143) / 128);
		}
	}
}
