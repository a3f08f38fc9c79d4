/*
 * Generic list-backed store of map objects, paired with a render layer that holds the renderers of
 * the objects chosen for drawing. Objects are added and looked up by type, ID or tile. Remove
 * drops one renderer from the layer and disposes its object, while Clear empties the layer and
 * disposes every object. SetAroundRenderer fills the layer with valid objects inside a rectangle
 * or on listed tiles, and FinishTurn sweeps out invalid ones.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using JaldaVel.Data;
using Alvanix.rLib;

namespace JaldaVel {
	public class MapObjectManagerBase<T> : IDisposable where T : iMapObject {
		public int Count { get { return _list.Count; } }
		
		protected List<T> _list = new List<T>();
		
		public rRenderLayer RenderLayer { get; private set; }

		public MapObjectManagerBase() {
			RenderLayer = new rRenderLayer( "MapObject:" + typeof( T ).Name );
		}
		~MapObjectManagerBase() {
			Clear();
		}
		public virtual void Dispose() {
			Clear();
			RenderLayer.Dispose();
		}

		public virtual void Clear() {
			ClearRenderer();
			foreach( var o in _list ) {
				o.Dispose();
			}
			_list.Clear();
		}

		public virtual void Update( float dlt ) {
			foreach( var o in _list ) {
				o.Update( dlt );
			}
		}
		
		public virtual void Add( T c ) {
			_list.Add( c );
		}

		/// <summary>
		/// 指定したitemを削除する
		/// </summary>
		public virtual bool Remove( T c ) {
			bool ret = false;
			
			if( c != null ) {
				RenderLayer.Remove( c.Renderer );
				c.Dispose();
				ret = _list.Remove( c );
			}
			
			return ret;
		}
		
		public virtual T Find( ObjectType type, int id ) {
			// The first match wins, and default(T) comes back when nothing matches, as List.Find
			// does.
			return _list.Find( o => o.Type == type && o.ID == id );
		}
		public IEnumerable<T> GetEnumerable() {
			// Lazy: the list is read as the caller iterates, so it must not change in the
			// meantime.
			foreach( var o in _list ) {
				yield return o;
			}
		}
		
		public IEnumerable<T> GetEnumerable( ObjectType type ) {
			foreach( var o in _list ) {
				if( o.Type == type ) {
					yield return o;
				}
			}
		}
		public virtual T GetObjectAtPos( TilePos pos ) {
			return _list.Find( c => ( c.Pos == pos ) );
		}

		public virtual T GetObjectAtPos( TilePos pos, ObjectType type ) {
			return _list.Find( c => ( c.Pos == pos && c.Type == type ) );
		}
		
		public void FinishTurn() {
			// FindAll copies the invalid objects first, so Remove can change _list during the
			// loop.
			foreach( var o in _list.FindAll( o => ( !o.IsValid ) ) ) {
				Remove( o );
				o.Dispose();
			}
		}
		
		
		
		// 矩形の範囲でRenderLayerをつくる
		public int SetAroundRenderer( rRecti rect, List<TilePos> poslist ) {
			int num = 0;
			IEnumerable<T> objlist;
			// Without poslist only the rectangle counts; with it, a tile in the list also
			// qualifies. The count returned covers only objects added by this call, which go on
			// top of whatever the layer already holds.
			if( poslist == null ) {
				objlist = 
					from o in _list
						where ( rect.IsInside( o.Pos.x, o.Pos.y ) ) && ( o.IsValid )
						select o;
			} else {
				objlist =
					from o in _list
						where ( rect.IsInside( o.Pos.x, o.Pos.y ) || poslist.Contains( o.Pos ) ) && ( o.IsValid )
							select o;
			}
			foreach( var o in objlist ) {
				++num;
				RegistRenderer( o );
			}
			return num;
		}

		public virtual void ClearRenderer() {
			RenderLayer.RemoveAll();
		}

		public virtual void RegistRenderer( T child ) {
			if( child.Renderer != null ) {
				// The tile row is passed as the layer's ordering value.
				RenderLayer.Regist( child.Renderer, child.Pos.y, "Object" );
			}
		}
	}
}
