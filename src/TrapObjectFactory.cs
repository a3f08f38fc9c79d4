/*
 * Builds trap objects for one map from a trap database, either of a given type or of a random
 * type. One shared instance is made by CreateInstance, which ignores later calls until
 * DestroyInstance drops the database and clears the instance.
 */
using System;
using Alvanix;
using Alvanix.rLib;
using JaldaVel.Data;

namespace JaldaVel
{
    public class TrapObjectFactory
    {
        rDatabase<TrapData> _trapDB;

        MapData _map;

        public static TrapObjectFactory I
        {
            get;
            protected set;
        }

        /// <summary>
        /// Arguments are ignored while an instance exists, so a new database or map only takes
        /// effect after DestroyInstance.
        /// </summary>
        public static void CreateInstance(rDatabase<TrapData> trapDB, MapData map)
        {
            if (I == null)
            {
                I = new TrapObjectFactory(trapDB, map);
            }
        }

        public static void DestroyInstance()
        {
            if (I != null)
            {
                I.Dispose();
                I = null;
            }
        }

        /// <summary>
        /// 罠を生成する
        /// </summary>
        public TrapObject CreateRandom()
        {
            // Random trap ids are limited to 0 to 6.
            TrapID id = (TrapID)(GameMain.I.Random.Next(0, 6));
            // Looks the trap data up by the integer value of the chosen id.
            TrapObject t = new TrapObject(id, _trapDB.GetData((int)id), _map);

            return t;
        }

        public TrapObject Create(TrapID type)
        {
            return new TrapObject(type , _trapDB.GetData((int)type), _map);
        }

        protected TrapObjectFactory(rDatabase<TrapData> trapDB, MapData map)
        {
            _trapDB = trapDB;
            _map = map;
        }

        protected void Dispose()
        {
            _trapDB = null;
        }
    }
}
