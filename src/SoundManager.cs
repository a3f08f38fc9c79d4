/*
 * Wraps the shared rSoundManager singleton to play one BGM at a time plus any number of sound
 * effects and jingles, each cached by id in its own dictionary. Sound files are fetched through a
 * resource tag and released again when a sound is stopped, finishes, or (for BGM) starts playing.
 * Update must be called every frame: it advances the sound system, applies the BGM fade, releases
 * the BGM file once playback has begun, and frees one finished effect and one finished jingle per
 * call. The constructor creates the singleton and Dispose destroys it.
 */
using System.Collections.Generic;
using Alvanix.rLib;

namespace JaldaVel
{
	/// <summary>
	/// サウンド管理
	/// </summary>
	public class SoundManager
	{
		private rFile _bgmFile;
		/// <summary>
		/// Path of the BGM file whose resource is still held; set by LoadAndPlay and cleared once
		/// Update or the next LoadAndPlay frees it, so each file is freed once.
		/// </summary>
		private string _bgmFileName;

		private rResourceTag _resTag = new rResourceTag( "Sound" );
		/// <summary>
		/// Starts at -1 so the same-id check in LoadAndPlay fails on the first request unless an id
		/// has the value -1.
		/// </summary>
		private Sound.BgmID _bgmID = (Sound.BgmID)(-1);
		
		private Dictionary<Sound.SeID, rSeSound> _seDic = new Dictionary<Sound.SeID, rSeSound>();
		private Dictionary<Sound.JingleID, rSeSound> _jingleDic = new Dictionary<Sound.JingleID, rSeSound>();
		
		private rBgmSound _bgm;
		/// <summary>
		/// While executing, its Current value multiplies MasterVolumeBgm in Update to give the BGM
		/// volume.
		/// </summary>
		private rEasing _bgmFade = new rEasing( EasingType.Linear );

		/// <summary> SEのボリューム </summary>
		public float MasterVolumeSe
		{
			get{ return rSoundManager.I.MasterVolumeSE; }
			set{ rSoundManager.I.MasterVolumeSE = value; }
		}
		/// <summary> BGMのボリューム </summary>
		public float MasterVolumeBgm
		{
			get{ return rSoundManager.I.MasterVolumeBgm; }
			set{ rSoundManager.I.MasterVolumeBgm = value; }
		}
		/// <summary> 音声のボリューム </summary>
		public float MasterVolumeVoice
		{
			get{ return rSoundManager.I.MasterVolumeVoice; }
			set{ rSoundManager.I.MasterVolumeVoice = value; }
		}
		/// <summary> 再生中のBGM </summary>
		public Sound.BgmID CurrentBgm
		{
			get
			{
				return _bgmID;
			}
		}

		// -----------------------------------------------
		// 初期化・終了処理
		// -----------------------------------------------
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SoundManager()
		{
			// All properties and methods below reach the singleton through rSoundManager.I;
			// Dispose destroys it after releasing every sound.
			rSoundManager.CreateInstance();
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		public void Dispose()
		{
			if( _bgm != null )
			{
				_bgm.Dispose();
				_bgm = null;
			}
			if( _bgmFile != null )
			{
				_bgmFile = null;
			}
			
			// SEを解放
			foreach( rSeSound se in _seDic.Values )
			{
				se.Dispose();
			}
			_seDic.Clear();
			// Jingleを解放
			foreach( rSeSound se in _jingleDic.Values )
			{
				se.Dispose();
			}
			_jingleDic.Clear();
				
			
			// リソース解放
			_resTag.Free();	// BGMのリソースはLoopLoadの時にも使うので解放しておく
			rSoundManager.DestroyInstance();
		}
		
		
		// -----------------------------------------------
		// データロード処理
		// -----------------------------------------------
		
		/// <summary>
		/// サウンドを読み込んで再生(サウンドチャンネルの指定はファイルから判断する)
		/// </summary>
		public void LoadAndPlay( Sound.BgmID id, bool loop )
		{
			// Requesting the current id does not reload: the volume is reset to the master level,
			// any running fade is stopped and the existing BGM is played again; with no BGM object
			// nothing plays.
			if( _bgmID == id )
			{
				if( _bgm != null )
				{
					_bgm.Volume = MasterVolumeBgm;	//フェード初期化
					_bgmFade.Stop();
					_bgm.Play();
				}
				return;
			}
			_bgmID = id;

			// The new file is fetched before the old one is freed; switching from X to Y gets
			// "BGM/Y.mp3", then frees "BGM/X.mp3" unless Update already freed it and left the name
			// null.
			var prevFileName = _bgmFileName;
			_bgmFileName = "BGM/" + id + ".mp3";
			var file = _resTag.Get<rFile>( _bgmFileName );
			if( prevFileName != null )
			{
				_resTag.Free<rFile>( prevFileName );
			}

			// The fade is stopped here too, so a fade started for the old track does not drive the
			// new one.
			rSoundManager.I.Unload( _bgm );
			_bgmFade.Stop();
			rBgmSound bgm = new rBgmSound();
			bgm.Loop = loop;
			rSoundManager.I.LoadAndPlay( bgm, file, false );
			_bgm = bgm;
		}
		public void LoadAndPlay( Sound.SeID id, bool loop )
		{
			rSeSound se;
			// A cached effect only gets its loop flag updated and is replayed; an entry leaves the
			// cache through Stop or when Update finds it finished.
			if( _seDic.TryGetValue( id, out se ) == true )
			{
				// 既に読み込んでいるのでそのまま再生
				se.Loop = loop;
				se.Play();
				return;
			}
			
			rFile file = _resTag.Get<rFile>( "SE/" + id + ".wav" );
			se = new rSeSound();
			se.Loop = loop;					//ループ
			rSoundManager.I.LoadAndPlay( se, file, false );
			_seDic.Add( id, se );
		}
		/// <summary>
		/// Same as the effect overload but with the "Jingle/" folder and its own dictionary, so a
		/// jingle and an effect never share an entry.
		/// </summary>
		public void LoadAndPlay( Sound.JingleID id, bool loop )
		{
			rSeSound se;
			if( _jingleDic.TryGetValue( id, out se ) == true )
			{
				// 既に読み込んでいるのでそのまま再生
				se.Loop = loop;
				se.Play();
				return;
			}
			
			rFile file = _resTag.Get<rFile>( "Jingle/" + id + ".wav" );
			se = new rSeSound();
			se.Loop = loop;					//ループ
			rSoundManager.I.LoadAndPlay( se, file, false );
			_jingleDic.Add( id, se );
		}
		
		/// <summary>
		/// 指定したサウンドを停止
		/// </summary>
		public void StopBgm()
		{
			// Only stops playback; the BGM object and id stay, so LoadAndPlay with the same id
			// plays it again without loading.
			rSoundManager.I.Stop( _bgm );
		}
		/// <summary>
		/// Stopping an effect also unloads it and frees its file, so the next LoadAndPlay for that
		/// id loads it anew; an id not in the cache is ignored.
		/// </summary>
		public void Stop( Sound.SeID id )
		{
			rSeSound se;
			if( _seDic.TryGetValue( id, out se ) == true )
			{
				se.Stop();
				se.Unload();			//サウンドのアンロード
				_seDic.Remove( id );
				
				// リソース解放
				_resTag.Free<rFile>( "SE/" + id + ".wav" );					
			}
		}
		public void Stop( Sound.JingleID id )
		{
			rSeSound se;
			if( _jingleDic.TryGetValue( id, out se ) == true )
			{
				se.Stop();
				se.Unload();			//サウンドのアンロード
				_jingleDic.Remove( id );
				
				// リソース解放
				_resTag.Free<rFile>( "Jingle/" + id + ".wav" );
			}
		}

		/// <summary>
		/// BGMのフェード設定
		/// </summary>
		public void FadeBgm( float time, float start, float end )
		{
			// The volume changes only in Update, as MasterVolumeBgm times the easing's Current; a
			// Current of 0.5 with a master of 0.8 gives 0.4.
			_bgmFade.Set( time, start, end );
			_bgmFade.Start();
		}
		
		public void Update( float delta )
		{
			rSoundManager.I.Update( delta );
			
			if( _bgmFade.IsExecuting )		//フェード中ならば
			{
				_bgmFade.Add(delta);
				if( _bgm!=null )
				{
					_bgm.Volume = MasterVolumeBgm*_bgmFade.Current;		//フェード商
				}
			}
			
			// Once the BGM reports playing, its file resource is freed and the name cleared, so
			// neither Update nor LoadAndPlay frees it a second time.
			if( _bgmFileName != null && _bgm.IsPlaying )
			{
				_resTag.Free<rFile>( _bgmFileName );
				_bgmFileName = null;
			}
			// SEの解放チェック
			foreach( var item in _seDic )
			{
				// An effect counts as finished when it reports ready and is not playing.
				if( item.Value.IsReady && item.Value.IsPlaying == false )
				{
					// リソース解放
					_resTag.Free<rFile>( "SE/" + item.Key + ".wav" );
					item.Value.Unload();			//サウンドのアンロード
					_seDic.Remove( item.Key );
					// The loop must end after Remove because the dictionary was changed during
					// enumeration; as a result at most one effect is freed per Update.
					break;
				}
			}
			// Jingleの解放チェック
			foreach( var item in _jingleDic )
			{
				if( item.Value.IsReady && item.Value.IsPlaying == false )
				{
					// リソース解放
					_resTag.Free<rFile>( "Jingle/" + item.Key + ".wav" );
					item.Value.Unload();			//サウンドのアンロード
					_jingleDic.Remove( item.Key );
					break;
				}
			}
		}
	}
}
