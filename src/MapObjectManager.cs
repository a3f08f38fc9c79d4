/*
 * Keeps the dungeon map objects and ties each one to a single shared icon sheet. Adding an object
 * gives it its sprite, and removing or clearing gives the sprites back. RegistRenderer and
 * ClearRenderer attach and detach object sprites on the sheet's own sprite.
 */
using System.Collections.Generic;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    public class MapObjectManager : MapObjectManagerBase<MapObjectBase>
    {

        MapData _map;
        CutSprite _iconCut;

        public MapObjectManager(MapData map, CutSprite cutsprite)
        {
            _map = map;
            _iconCut = cutsprite;
        }
        ~MapObjectManager()
        {
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Add(MapObjectBase c)
        {
            base.Add(c);
            // The sprite is made after the base Add, so it uses whatever position the object
            // already holds.
            c.SetSprite(_iconCut);
        }

        public override bool Remove(MapObjectBase c)
        {
            bool f = false;
            // Null input returns false without touching the list.
            if (c != null)
            {
                c.UnsetSprite();
                    f =  base.Remove(c);
            }
            return f;
        }

        public override void Clear()
        {
            // Sprites are detached from the sheet while the list still holds the objects, then
            // deleted, then the list is emptied.
            ClearRenderer();

            foreach (MapObjectBase c in _list)
            {
                c.UnsetSprite();
            }
            _list.Clear();
        }

        public override void ClearRenderer()
        {
            if (_iconCut != null)
            {
                foreach (MapObjectBase c in _list)
                {
                    _iconCut.Sprite.RemoveSprite(c.Sprite);
                }

            }
        }

        public override void RegistRenderer(MapObjectBase child)
        {
            if (_iconCut != null)
            {
                _iconCut.Sprite.AddSprite(child.Sprite);
            }
        }


    }

}
