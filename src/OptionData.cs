/*
 * Holds the player's settings and saves them as a versioned record. Setting the sound or movement
 * options pushes the value into the sound manager or UI panel right away, while the other options
 * are plain stored values. The constructor writes defaults straight into the backing fields, so
 * building the object changes no volumes or movement mode. Loading goes through the setters and so
 * applies each restored value. Newer fields sit at the end of the stream and are read only when
 * the saved version is high enough.
 */
using System;
using System.IO;
using Alvanix.rLib;
using JaldaVel.Sound;
using JaldaVel.Data;

namespace JaldaVel
{
    /// <summary>
    /// オプション管理
    /// </summary>
    public class OptionData : rISerializable
    {
        /// <summary>
        /// バトル表示モード
        /// </summary>
        public enum BattleView
        {
            /// <summary>
            /// 通常モード
            /// </summary>
            Normal,
            /// <summary>
            /// 高速モード
            /// </summary>
            Fast,
            /// <summary>
            /// シンプルモード
            /// </summary>
            Simple,
        };
        /// <summary>
        /// 言語選択
        /// </summary>
        public Language Language { get; set; }

        private Boolean _bgm, _se;
        /// <summary>
        /// BGM ON/OFF
        /// </summary>
        public Boolean Bgm
        {
            get { return _bgm; }
            set
            {
                _bgm = value;
                // On sets full volume 1.0 and off sets 0.0; nothing in between is used here.
                if ( value ) GameMain.I.SoundManager.MasterVolumeBgm = 1.0f; else GameMain.I.SoundManager.MasterVolumeBgm = 0.0f;
            }
        }
        /// <summary>
        /// SE ON/OFF
        /// </summary>
        public Boolean Se
        {
            get { return _se; }
            set
            {
                _se = value;
                // Voice follows the effects setting, so turning effects off also mutes voice.
                if ( value ) GameMain.I.SoundManager.MasterVolumeSe = GameMain.I.SoundManager.MasterVolumeVoice = 1.0f; else GameMain.I.SoundManager.MasterVolumeSe = GameMain.I.SoundManager.MasterVolumeVoice = 0.0f;
            }
        }
        /// <summary>
        /// 移動攻撃のON/OFF
        /// </summary>
        public Boolean StepAttack { get; set; }
        private Boolean _stepMove;
        /// <summary>
        /// ステップ移動の ON/OFF
        /// </summary>
        public Boolean StepMove
        {
            get { return _stepMove; }
            set 
			{ 
				// Applies the movement mode to the UI panel before storing the flag.
				if ( value ) GameMain.I.UIPannel.SetStepMoveType () ; else GameMain.I.UIPannel.SetDirectMoveType () ;
				_stepMove = value ; 
			}
        }
        private Boolean _isCusual;
        /// <summary>
        /// カジュアルの ON/OFF
        /// </summary>
		public Boolean IsCusual
		{
			get { return _isCusual; }
            set { _isCusual = value; }
		}
        /// <summary>
        /// アーマー着脱設定
        /// </summary>
        public CostumeType Cosutume
        {
            get { return _cosutume; }
            set { _cosutume = value; }
        }
        private CostumeType _cosutume;
		
		
		public BattleView BattleViewMode {
			get ;
			set ;
		}


        public OptionData()
        {
            Version = 0;

            Language = GetSystemLanguage();

            // Assigned to the backing fields, bypassing the setters, so construction makes no
            // sound manager or UI panel call.
            _bgm = _se = true;
            _stepMove = false;
            IsCusual = true;          
            Cosutume = CostumeType.Normal;
            
		}

        public short Version
        {
            get;
            set;
        }


        public void Serialize(Stream dest)
        {
            // Version 1 appended the battle view byte and 2 the step move flag; Deserialize reads
            // each only from that version on.
            Version = 2;
            rSerializer.Serialize(dest, this);
            rSerializer.Serialize(dest, (byte)Language);
            rSerializer.Serialize(dest, Bgm);
            rSerializer.Serialize(dest, Se);
            rSerializer.Serialize(dest, StepAttack);
			// Field order here must match Deserialize exactly.
			rSerializer.Serialize(dest, IsCusual);
            rSerializer.Serialize(dest, (byte)Cosutume);
			
			rSerializer.Serialize(dest, (byte)BattleViewMode) ;
			rSerializer.Serialize(dest, StepMove);
        }

        public void Deserialize(Stream src)
        {
            // Restores Version before the conditional reads below, which depend on it.
            rSerializer.Deserialize(src, this);

            //	設定言語
            Language = (Language)rSerializer.DeserializeUInt8(src);

			// Because these go through the setters, loading also sets the master volumes.
			Bgm = rSerializer.DeserializeBool(src);
			Se = rSerializer.DeserializeBool(src);
			StepAttack = rSerializer.DeserializeBool(src);
			IsCusual = rSerializer.DeserializeBool(src);
            Cosutume = (CostumeType)rSerializer.DeserializeUInt8(src);

			// A save older than version 1 lacks this byte, so a freshly built object keeps the
			// enum default Normal.
			if( 1 <= Version ) {
				BattleViewMode = (BattleView)rSerializer.DeserializeUInt8( src ) ;
			}
			// A save older than version 2 leaves the StepMove flag and the panel's movement mode
			// untouched.
			if( 2 <= Version ) {
				StepMove = rSerializer.DeserializeBool( src );
			}
        }


        private Language GetSystemLanguage()
        {
            // No platform query is made, so every newly built option set starts in English.
            return Language.English;
        }
    }
}
